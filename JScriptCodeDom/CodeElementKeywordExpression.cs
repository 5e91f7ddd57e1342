/*
 * Unary keyword operators typeof, new, void, delete and await. Each is a thin subclass that hands
 * its operand and keyword text to CodeKeywordQuoteExpression. None of them adds fields or
 * overrides, so all behaviour lives in that base class.
 */
using System;
namespace JScriptCodeDom
{
    public class CodeTypeOfExpression : CodeKeywordQuoteExpression
    {
        public CodeTypeOfExpression(CodeExpression exp)
            : base(exp, "typeof")
        { }
    }
    public class CodeNewExpression : CodeKeywordQuoteExpression
    {
        public CodeNewExpression(CodeExpression exp)
            : base(exp, "new")
        { }
    }
    public class CodeVoidExpression : CodeKeywordQuoteExpression
    {
        public CodeVoidExpression(CodeExpression exp)
            : base(exp, "void")
        { }
    }
    public class CodeDeleteExpression : CodeKeywordQuoteExpression
    {
        public CodeDeleteExpression(CodeExpression exp)
            : base(exp, "delete")
        { }
    }
    public class CodeAwaitExpression : CodeKeywordQuoteExpression
    {
        public CodeAwaitExpression(CodeExpression exp)
            : base(exp, "await")
        { }
    }
}
