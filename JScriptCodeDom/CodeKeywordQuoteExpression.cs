namespace JScriptCodeDom
{
    /// <summary>
    /// A keyword followed by its operand, such as "typeof x" or "new F"; the base of the keyword
    /// expressions.
    /// </summary>
    public class CodeKeywordQuoteExpression : CodeExpression
    {
        public string Keyword;
        public CodeExpression Expression;

        public CodeKeywordQuoteExpression(CodeExpression exp, string keyword)
        {
            Expression = exp;
            Keyword = keyword;
        }

        public override int ChildCount
        {
            get { return 1; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            return Expression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            Expression = (CodeExpression)codeObj;
        }

        public override void WriteCode(CodeWriter writer)
        {
            writer.Write(Keyword);
            if (Expression != null)
                Expression.WriteCode(writer);
        }
    }
}
