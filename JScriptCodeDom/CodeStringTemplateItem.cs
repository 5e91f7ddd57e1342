/*
 * One template interpolation: its expression, plus the text after it as an expression, a token and
 * raw source.
 */
namespace JScriptCodeDom
{
    public class CodeStringTemplateItem
    {
        public CodeExpression InnerExpression;
        public CodeExpression SuffixExpression;
        public CodeToken Suffix;
        // 模板字面量的 cooked 和 raw 应当是可以分别转换的
        public string SuffixRaw;
    }
}
