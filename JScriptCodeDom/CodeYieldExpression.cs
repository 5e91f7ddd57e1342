namespace JScriptCodeDom
{
    /// <summary>
    /// "yield", "yield x" or the delegating "yield* x"; the operand may be null.
    /// </summary>
    public class CodeYieldExpression : CodeKeywordQuoteExpression
    {
        public CodeYieldExpression(bool delegating, CodeExpression exp)
            : base(exp, delegating ? "yield*" : "yield")
        { }
    }
}
