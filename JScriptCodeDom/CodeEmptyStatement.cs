/*
 * Has no content and no children, and WriteStatementCode adds nothing of its own.
 */
using System;

namespace JScriptCodeDom
{
    /// <summary>
    /// The empty statement ";"; CodeStatement writes the semicolon.
    /// </summary>
    public class CodeEmptyStatement : CodeStatement
    {
        protected override void WriteStatementCode(CodeWriter writer)
        {
        }

        public override int ChildCount
        {
            get { return 0; }
        }

        /// <summary>
        /// With ChildCount zero no index is valid, so both accessors throw for any index.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }
    }
}
