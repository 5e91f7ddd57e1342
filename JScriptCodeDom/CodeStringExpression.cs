/*
 * String-literal leaf holding the value and its quote character, with three output paths tried in
 * order: a directive's raw source text, the writer's raw string form for directives or reserved
 * strings, and otherwise the writer's normal string form, which also receives the encryption flag.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeStringExpression : CodeExpression
    {
        public string Value;
        public char Quote;
        public bool IsEncryptedString;
        // 指令(如 "use strict")的字面量形式: 写出时保留原始写法
        public bool IsDirective;
        // 内部保留字符串字面量: 写出时原样保留转义形式
        public bool IsReservedString;
        // 原样源文本(移除外层引号后的原文). 判定为指令时输出该原样源文本
        public string SourceRaw;
        public CodeStringExpression(string val, char argquote)
        {
            Value = val;
            Quote = argquote;
        }

        public CodeStringExpression(string val)
        {
            Value = val;
            // Without a quote argument the literal uses double quotes.
            Quote = '"';
        }
        
        public override void WriteCode(CodeWriter writer)
        {
            if (IsDirective && SourceRaw != null)
            {
                // The raw text is wrapped in Quote on both sides, so SourceRaw use strict with
                // Quote ' writes 'use strict'.
                writer.Write(Quote + SourceRaw + Quote);
            }
            else if (IsDirective || IsReservedString)
            {
                writer.WriteStringExpressionRaw(Value, Quote);
            }
            else
            {
                writer.WriteStringExpression(Value, Quote, IsEncryptedString);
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

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }
    }
}
