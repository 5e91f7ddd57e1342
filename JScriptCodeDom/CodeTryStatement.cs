/*
 * Writes a try statement: the try block, then a catch part only when CatchBlock is set and a
 * finally part only when FinallyBlock is set. Every block is written with true as its second
 * argument.
 */
namespace JScriptCodeDom
{
	public class CodeTryStatement : CodeStatement
	{
		public CodeBlock TryBlock ;
		public CodeExpression CatchExpression;
		public CodeBlock CatchBlock;
		public CodeBlock FinallyBlock;

		public override int ChildCount
        {
            get { return 4; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index == 0)
					return TryBlock;
			if(index == 1)
					return CatchExpression;
			if(index == 2)
				return CatchBlock;
			return FinallyBlock;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 0)
				TryBlock = (CodeBlock)codeObj;
			if(index == 1)
				CatchExpression = (CodeExpression)codeObj;
			if(index == 2)
                CatchBlock = (CodeBlock)codeObj;
			if(index == 3)
				FinallyBlock = (CodeBlock)codeObj;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			writer.Write("try");
			TryBlock.WriteCode(writer,true);
			// A catch expression without a catch block is not written at all.
			if(CatchBlock != null)
			{
				writer.Write("catch");
				// A null CatchExpression writes 'catch' directly followed by the block, with no
				// parenthesized binding.
				if(CatchExpression != null)
				{
					writer.Write("(");
					CatchExpression.WriteCode(writer);
					writer.Write(")");
				}
				CatchBlock.WriteCode(writer,true);
			}
			if(FinallyBlock != null)
			{
				writer.Write("finally");
				FinallyBlock.WriteCode(writer,true);
			}
		}
	}
}
