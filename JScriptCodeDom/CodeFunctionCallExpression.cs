/*
 * Writes a call as the callee, then the arguments separated by commas inside parentheses, and
 * serves its parts as indexed children for tree walks and SetChild replacement.
 */
namespace JScriptCodeDom
{
    /// <summary>
    /// A call such as f(a, b); IsOptionalCall writes f?.(a, b). Arguments come first among the
    /// children and the called expression is the last child.
    /// </summary>
    public class CodeFunctionCallExpression : CodeExpression
    {
        public CodeExpression Expression;
        public CodeExpressionCollection Arguments;
        public bool IsOptionalCall;

        public CodeFunctionCallExpression(CodeExpression exp, CodeExpressionCollection args)
        {
            Expression = exp;
            // A null list becomes an empty one, so ChildCount and WriteCode never meet a null
            // argument list.
            if (args == null)
                Arguments = new CodeExpressionCollection();
            else
                Arguments = args;
        }

        public override int ChildCount
        {
            get { return Arguments.Count + 1; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            // Any index at or past the argument count means the callee: for f(a, b), index 0 is a,
            // 1 is b and 2 is f.
            if (index >= Arguments.Count)
                return Expression;
            return Arguments[index];
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index >= Arguments.Count)
                Expression = (CodeExpression)codeObj;
            else
                Arguments[index] = codeObj;
        }

        public override void WriteCode(CodeWriter writer)
        {
            Expression.WriteCode(writer);
            // Only the dot is written here, so the question mark of f?.( must already be in what
            // Expression writes.
            if (IsOptionalCall)
                writer.Write(".");
            writer.Write("(");
            for (int i = 0; i < Arguments.Count; i++)
            {
                if (i != 0)
                    writer.Write(",");
                Arguments[i].WriteCode(writer);
            }
            writer.Write(")");
        }
    }
}
