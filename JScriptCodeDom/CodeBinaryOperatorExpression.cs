namespace JScriptCodeDom
{
    /// <summary>
    /// Left, operator, right, written without added parentheses; parentheses of the source stay
    /// as CodeQuoteExpression.
    /// </summary>
    public class CodeBinaryOperatorExpression : CodeOperatorExpression
    {
        public CodeExpression LeftExpression;
        public CodeExpression RightExpression;

        public CodeBinaryOperatorExpression(CodeExpression left, string op, CodeExpression right)
        {
            LeftExpression = left;
            Operator = op;
            RightExpression = right;
        }

        /// <summary>
        /// The parser builds chains leaning right, a - (b - c); this regroups them in place as
        /// (a - b) - c while the right operand binds no tighter. Assignments group to the right
        /// and are left alone.
        /// </summary>
        public void SortFromLeft()
        {
            while (true)
            {
                int p = CodeParser.GetPriority(Operator);
                var right = RightExpression as CodeBinaryOperatorExpression;
                if (p == -1 || right == null || CodeParser.GetPriority(right.Operator) > p)
                    return;
                LeftExpression = new CodeBinaryOperatorExpression(LeftExpression, Operator, right.LeftExpression);
                Operator = right.Operator;
                RightExpression = right.RightExpression;
            }
        }

        public override int ChildCount
        {
            get { return 2; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
                return LeftExpression;
            return RightExpression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0)
                LeftExpression = (CodeExpression)codeObj;
            else
                RightExpression = (CodeExpression)codeObj;
        }

        public override void WriteCode(CodeWriter writer)
        {
            LeftExpression.WriteCode(writer);
            writer.Write(Operator);
            RightExpression.WriteCode(writer);
        }
    }
}
