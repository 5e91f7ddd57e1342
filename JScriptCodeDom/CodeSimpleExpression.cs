/*
 * Leaf that writes a stored code fragment unchanged, with no escaping or parentheses, so the text
 * must already be valid where it is used; child access by any index throws.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeSimpleExpression : CodeExpression
    {
        public string Code;

        public CodeSimpleExpression(string code)
        {
            Code = code;
        }

        public override void WriteCode(CodeWriter writer)
        {
            writer.Write(Code);
        }

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }
    }
}
