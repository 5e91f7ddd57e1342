/*
 * Writes a conditional expression as the condition, "?", the true branch, ":", and then the false
 * branch, with no spaces or parentheses added. Its three children are indexed 0, 1 and 2 in that
 * order.
 */
namespace JScriptCodeDom
{
    public class CodeQuestionExpression : CodeExpression
    {
        public CodeExpression QuestionExpression;

        public CodeExpression TrueExpression;

        public CodeExpression FalseExpression;

        #region Code Writer

        public override void WriteCode
        (
            CodeWriter writer
        )
        {
            QuestionExpression.WriteCode(writer);
            writer.Write("?");
            TrueExpression.WriteCode(writer);
            writer.Write(":");
            FalseExpression.WriteCode(writer);
        }

        #endregion

        #region Child Helpers

        public override int ChildCount { get { return 3; }}

        protected override CodeObject GetChildInternal(int index)
        {
            if (index==0) return QuestionExpression;
            if (index==1) return TrueExpression;
            // Any index other than 0 or 1 reads the false branch.
            return FalseExpression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index==0) QuestionExpression = (CodeExpression)codeObj;
            if (index==1) TrueExpression = (CodeExpression)codeObj;
            // Because these are separate checks, an index outside 0 to 2 changes nothing and
            // throws nothing.
            if (index==2) FalseExpression = (CodeExpression)codeObj;
        }

        #endregion
    }
}
