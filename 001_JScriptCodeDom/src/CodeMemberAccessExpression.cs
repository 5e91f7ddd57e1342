/*
 * Represents a dotted member access: a left expression, then ".", then a member name that must be
 * an identity expression. Child index 0 is the left expression, and every other index is the
 * member.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeMemberAccessExpression : CodeExpression
    {
        public CodeExpression LeftExpression;

        public CodeIdentityExpression MemberIdentity;

        /// <summary>
        /// Create a CodeMemberAccessExpression object
        /// </summary>
        /// <param name="left">first part</param>
        /// <param name="right">second part must be member name only</param>
        public CodeMemberAccessExpression(CodeExpression left, CodeExpression right)
        {
            LeftExpression = left;
            // The "as" cast gives null for any other expression type and for a null argument, so
            // both cases end in the ArgumentException.
            MemberIdentity = right as CodeIdentityExpression;
            if (MemberIdentity==null) throw new ArgumentException("right is not CodeIdentityExpression");
        }

        #region Child Helper Methods

        public override void SetChildInternal( int index, CodeObject codeObj)
        {
            // Any index other than 0 goes to the member slot, where the cast throws
            // InvalidCastException unless the object is a CodeIdentityExpression.
            if (index==0) LeftExpression = (CodeExpression)codeObj;
            else MemberIdentity = (CodeIdentityExpression)codeObj;
        }

        protected override CodeObject GetChildInternal( int index )
        {
            if (index==0)return LeftExpression;
            else return MemberIdentity;
        }

        public override int ChildCount { get { return 2; } }

        #endregion

        public override void WriteCode
        (
            CodeWriter writer
        )
        {
            LeftExpression.WriteCode(writer);
            writer.Write(".");
            MemberIdentity.WriteCode(writer);
        }
    }
}
