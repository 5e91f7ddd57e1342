/*
 * Wraps a fixed piece of expression text so that it is written between "<%" and "%>" markers, and
 * it has no child nodes to visit or replace.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeAspNetExpression : CodeExpression
    {
        private string _exp;

        public CodeAspNetExpression(string exp)
        {
            // Null is rejected here, so WriteCode can always join the text with the markers; an
            // empty string still writes "<%%>".
            if (exp == null) throw new ArgumentNullException("exp");
            _exp = exp;
        }

        public string Expression
        {
            get { return _exp; }
        }

        public override void WriteCode(
            CodeWriter writer
        )
        {
            writer.Write("<%"+_exp+"%>");
        }

        #region Child Helper Methods

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        public override int ChildCount { get { return 0; } }

        #endregion
    }
}
