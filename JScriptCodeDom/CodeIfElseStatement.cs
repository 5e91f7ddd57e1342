/*
 * Writes an if statement from a condition and a true block, adding 'else ' and the else block only
 * when ElseBlock is set. ChildCount is fixed at three, so index 2 can return a null else block.
 */
namespace JScriptCodeDom
{
	public class CodeIfElseStatement : CodeStatement
	{
		public CodeExpression Condition;

		public CodeBlock TrueBlock;
		public CodeBlock ElseBlock;

		protected override void WriteStatementCode(CodeWriter writer)
		{
			writer.Write("if(");
			Condition.WriteCode(writer);
			writer.Write(")");
			TrueBlock.WriteCode(writer);
			if(ElseBlock !=  null)
			{
				writer.Write("else ");
				ElseBlock.WriteCode(writer);
			}
		}

		public override int ChildCount
		{
			get {return 3; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index == 0)
				return Condition;
			if(index == 1)
				return TrueBlock;
			return ElseBlock;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 0)
				Condition = (CodeExpression)codeObj;
			if(index == 1)
				TrueBlock = (CodeBlock)codeObj;
			if(index == 2)
				ElseBlock = (CodeBlock)codeObj;
		}
	}
}
