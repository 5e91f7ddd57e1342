/*
 * Numeric-literal leaf that keeps the number as source text and writes it either unchanged or
 * through the writer's number output, depending on PreserveSpelling; it has no children.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeNumberExpression : CodeExpression
    {
        public string Value;
        // 保留源文本原样输出, 不经 WriteNumberExpression 的数值规整
        internal bool PreserveSpelling;

        public CodeNumberExpression(string num)
        {
            // The text is stored unparsed, so the original spelling is still available when
            // WriteCode runs.
            Value = num;
        }

        public override void WriteCode(CodeWriter writer)
        {
            if (PreserveSpelling)
                writer.Write(Value);
            else
                writer.WriteNumberExpression(Value);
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
