/*
 * Represents a do-while loop, writing 'do', the block, then the condition inside 'while(...)' with
 * its own closing semicolon.
 */
namespace JScriptCodeDom
{
	public class CodeDoWhileStatement : CodeStatement
	{
		public CodeExpression Condition;
		public CodeBlock Block;

		public override int ChildCount
        {
            get { return 2; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			// Index 1 is the condition and any other index reads the block, while setting ignores
			// indexes other than 0 and 1.
			if(index == 1)
					return Condition;
			return Block;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 1)
				Condition = (CodeExpression)codeObj;
			if(index == 0)
				Block = (CodeBlock)codeObj;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			writer.Write("do");
			Block.WriteCode(writer);
			writer.Write("while(");
			Condition.WriteCode(writer);
			writer.Write(");");
		}
	}
}
