/*
 * Models one switch clause and writes it as text: a null Condition produces 'default:', otherwise
 * 'case', the condition and a colon, and in both cases the block follows, written with false as
 * its second argument.
 */
namespace JScriptCodeDom
{
	public class CodeCaseStatement : CodeStatement
	{
		//switch的条件判别
		public CodeExpression Condition;
		public CodeBlock Block;

		public override int ChildCount
        {
            get { return 2; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			// Child 1 is the condition and any other index reads the block; setting ignores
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
			//switch中的case
			if(Condition == null)
			{
				writer.Write("default:");
				Block.WriteCode(writer,false);
				return;
			}
			writer.Write("case ");
			Condition.WriteCode(writer);
			writer.Write(":");
			Block.WriteCode(writer,false);
		}
	}
}
