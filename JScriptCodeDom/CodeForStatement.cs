/*
 * Models a three-part for loop. The initializer, condition and update may each be null and are
 * then left empty, but both separating semicolons are always written, so with all three null the
 * head is 'for(;;)' followed by the block.
 */
using System;

namespace JScriptCodeDom
{
	public class CodeForStatement : CodeStatement
	{
		public CodeStatement Initialize;
		public CodeExpression Condition;
		public CodeExpression Finally;

		public CodeBlock Block;
		public bool HasAwait = false;

		public override int ChildCount
        {
            get { return 4; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index == 0)
					return Initialize;
			if(index == 1)
					return Condition;
			if(index == 2)
				return Finally;
			return Block;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 0)
				Initialize = (CodeStatement)codeObj;
			if(index == 1)
				Condition = (CodeExpression)codeObj;
			if(index == 2)
				Finally = (CodeExpression)codeObj;
			if(index == 3)
				Block = (CodeBlock)codeObj;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			if(HasAwait)
				writer.Write("for await(");
			else
				writer.Write("for(");

			if(Initialize != null) {
				//如果是codevariabledeclaration,则不写入分号
				Initialize.SkipSemi = true;
				Initialize.WriteCode(writer);
			}

			writer.Write(";");
			if(Condition != null)
				Condition.WriteCode(writer);
			writer.Write(";");
			if(Finally != null)
				Finally.WriteCode(writer);

			writer.Write(")");
			Block.WriteCode(writer);
		}
	}
}
