namespace JScriptCodeDom
{
    /// <summary>
    /// "yield", "yield x" or the delegating "yield* x".
    /// </summary>
    public class CodeYieldExpression : CodeExpression
    {
        public bool IsDelegating;
        public CodeExpression Expression;

        public CodeYieldExpression(bool delegating, CodeExpression exp)
        {
            IsDelegating = delegating;
            Expression = exp;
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
            writer.Write("yield");
            if (IsDelegating)
                writer.Write("*");
            if (Expression != null)
                Expression.WriteCode(writer);
        }
    }
}
