/*
 * Leaf node that writes its stored text unchanged between "<%" and "%>" markers; it has no
 * children, so child access by any index throws.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeAspNetExpression : CodeExpression
    {
        string _exp;

        public CodeAspNetExpression(string exp)
        {
            // Null is rejected here so WriteCode can concatenate without a check; an empty string
            // is allowed and writes "<%%>".
            if (exp == null)
                throw new ArgumentNullException("exp");
            _exp = exp;
        }

        public string Expression
        {
            get
            {
                return _exp;
            }
        }

        public override void WriteCode(CodeWriter writer)
        {
            writer.Write("<%" + _exp + "%>");
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }
    }
}
