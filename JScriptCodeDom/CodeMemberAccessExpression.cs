/*
 * Dot-access node with exactly two children, the left expression at index 0 and the member name at
 * index 1, written as "left.member" with no parentheses added.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeMemberAccessExpression : CodeExpression
    {
        public CodeMemberAccessExpression(CodeExpression left, CodeExpression right)
        {
            LeftExpression = left;
            // The member must be a CodeIdentityExpression; any other expression, or null, makes
            // the constructor throw ArgumentException.
            MemberIdentity = right as CodeIdentityExpression;
            if (MemberIdentity == null)
                throw new ArgumentException("right is not CodeIdentityExpression");
        }

        public CodeExpression LeftExpression;
        public CodeIdentityExpression MemberIdentity;

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0)
                LeftExpression = (CodeExpression) codeObj;
            else
                MemberIdentity = (CodeIdentityExpression) codeObj;
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
                return LeftExpression;
            else
                return MemberIdentity;
        }

        public override int ChildCount
        {
            get { return 2; }
        }

        public override void WriteCode(CodeWriter writer)
        {
            LeftExpression.WriteCode(writer);
            writer.Write(".");
            MemberIdentity.WriteCode(writer);
        }
    }
}
