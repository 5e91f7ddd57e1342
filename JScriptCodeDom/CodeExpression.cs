/*
 * Base type for expressions, which can wrap themselves in an expression statement, plus an
 * expression that writes no text.
 */
using System;

namespace JScriptCodeDom
{
    public abstract class CodeExpression : CodeObject
    {
        public CodeStatement CreateStatement()
        {
            return new CodeExpressionStatement(this);
        }
    }

    public class CodeEmptyItemExpression : CodeExpression
    {
        public override void WriteCode(CodeWriter writer)
        {
            // do nothing
        }
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// It has no children, so both child accessors throw for any index.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }
        public override int ChildCount
        {
            get { return 0; }
        }
    }
}
