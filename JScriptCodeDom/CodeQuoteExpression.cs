/*
 * Parenthesis node wrapping one inner expression, which is its only child at any index; NoQuote
 * keeps the node in the tree but suppresses the parentheses on output.
 */
namespace JScriptCodeDom
{
    public class CodeQuoteExpression : CodeExpression
    {
        public CodeExpression InnerExpression;
        public bool NoQuote;

        public CodeQuoteExpression(CodeExpression exp)
        {
            InnerExpression = exp;
        }

        public override void WriteCode(CodeWriter writer)
        {
            // With NoQuote set, (a+b) is written as a+b, yet ancestors that skip quote nodes still
            // see through it.
            if (!NoQuote)
                writer.Write("(");
            InnerExpression.WriteCode(writer);
            if (!NoQuote)
                writer.Write(")");
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            InnerExpression = (CodeExpression) codeObj;
        }

        protected override CodeObject GetChildInternal(int index)
        {
            return InnerExpression;
        }

        public override int ChildCount
        {
            get
            {
                return 1;
            }
        }
    }
}
