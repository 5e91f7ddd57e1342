/*
 * Regular-expression leaf whose stored text is written unchanged, so it must already be the
 * complete literal as it should appear; it has no children and any child access throws.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeRegExpExpression : CodeExpression
    {
        public string Code;

        public CodeRegExpExpression(string code)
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
