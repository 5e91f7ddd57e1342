/*
 * Writes fixed leading text, optionally followed by a space and one expression; LeftCode 'return'
 * with expression x gives 'return x', and with a null expression just 'return'.
 */
namespace JScriptCodeDom
{
	public class CodeSimpleStatement : CodeStatement
	{
		public string LeftCode;
        public CodeExpression Expression;

		public CodeSimpleStatement(string leftcode,CodeExpression exp)
		{
			LeftCode = leftcode;
            Expression = exp;
		}
		
        public override void SetChildInternal(int index,CodeObject codeObj)
		{
            Expression = (CodeExpression)codeObj;
		}

		protected override CodeObject GetChildInternal(int index)
		{
            return Expression;
		}

		/// <summary>
		/// One child is reported even when Expression is null.
		/// </summary>
		public override int ChildCount
        {
            get { return 1; }
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
            writer.Write(LeftCode);
            if(Expression != null) {
                writer.Write(" ");
                Expression.WriteCode(writer);
            }
		}
	}
}
