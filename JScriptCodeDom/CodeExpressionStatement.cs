/*
 * Turns a single expression into a statement that is marked to end with a semicolon.
 */
namespace JScriptCodeDom
{
	public class CodeExpressionStatement : CodeStatement
	{
		public CodeExpression Expression;

		public CodeExpressionStatement(CodeExpression exp)
		{
			Expression = exp;
			this.HaveSemicolon = true;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			// A null expression writes nothing, and ChildCount then reports zero children.
			if(Expression == null)
				return;

			Expression.WriteCode(writer);
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			Expression = (CodeExpression)codeObj;
		}

		protected override CodeObject GetChildInternal(int index)
		{
			return Expression;
		}

		public override int ChildCount
        {
            get { return Expression != null ? 1 : 0; }
		}
	}
}
