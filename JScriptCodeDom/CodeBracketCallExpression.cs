/*
 * Bracket-access node that writes the target expression followed by its arguments in square
 * brackets, with a dot before the bracket when IsDotCall is set.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeBracketCallExpression : CodeExpression
    {
        public CodeExpression Expression;
        public CodeExpressionCollection Arguments;
        public bool IsDotCall;
        // 用关键字作为属性名时源码里是点号写法
        public bool FromKeywordDot;

        public CodeBracketCallExpression(CodeExpression exp, CodeExpressionCollection args)
        {
            Expression = exp;
            if (args == null)
                Arguments = new CodeExpressionCollection();
            else
                Arguments = args;
        }

        public override int ChildCount
        {
            // Arguments take child indexes 0 to Count-1 and the target comes last, so with two
            // arguments the target is child 2.
            get { return Arguments.Count + 1; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            // Any index at or past the argument count is treated as the target, in both the getter
            // and the setter.
            if (index >= Arguments.Count)
                return Expression;
            else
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
            if (IsDotCall)
                writer.Write(".");
            writer.Write("[");
            // Several arguments are joined by commas, so obj with a and b writes "obj[a,b]".
            for (int i = 0; i < Arguments.Count; i++)
            {
                if (i != 0)
                    writer.Write(",");
                Arguments[i].WriteCode(writer);
            }
            writer.Write("]");
        }
    }
}
