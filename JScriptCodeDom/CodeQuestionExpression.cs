/*
 * Conditional-expression node with three children, condition, true branch and false branch at
 * indexes 0 to 2, written as "q?t:f" with no parentheses around the whole.
 */
namespace JScriptCodeDom
{
    public class CodeQuestionExpression : CodeExpression
    {
        public CodeExpression QuestionExpression;
        public CodeExpression TrueExpression;
        public CodeExpression FalseExpression;

        public override void WriteCode(CodeWriter writer)
        {
            QuestionExpression.WriteCode(writer);
            writer.Write("?");
            TrueExpression.WriteCode(writer);
            writer.Write(":");
            FalseExpression.WriteCode(writer);
        }

        public override int ChildCount
        {
            get { return 3; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
                return QuestionExpression;
            // Indexes 0 and 1 pick the condition and the true branch; every other index returns
            // the false branch.
            if (index == 1)
                return TrueExpression;
            return FalseExpression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            // Each index is tested on its own, so exactly one field changes for 0, 1 or 2.
            if (index == 0)
                QuestionExpression = (CodeExpression)codeObj;
            if (index == 1)
                TrueExpression = (CodeExpression)codeObj;
            if (index == 2)
                FalseExpression = (CodeExpression)codeObj;
        }
    }
}
