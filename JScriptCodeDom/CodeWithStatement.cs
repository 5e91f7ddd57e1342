/*
 * Writes a with statement as 'with(', the object expression and ')', followed by the block. Index
 * 1 is the expression, and every other index, for reading and for writing, is the block.
 */
namespace JScriptCodeDom
{
	public class CodeWithStatement : CodeStatement
	{
		public CodeExpression Expression;
		public CodeBlock Block;

		protected override void WriteStatementCode(CodeWriter writer)
		{
			writer.Write("with");
			writer.Write("(");
			Expression.WriteCode(writer);
			writer.Write(")");
			Block.WriteCode(writer);
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 1)
				Expression = (CodeExpression)codeObj;
			else
				Block = (CodeBlock)codeObj;
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index == 1)
				return Expression;
			return Block;
		}

		public override int ChildCount
		{
			get{ return 2; }
		}
	}
}
