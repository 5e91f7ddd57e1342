/*
 * Writes a stored code string to the output exactly as it is, and it has no child nodes. Reading
 * or replacing a child at any index throws ArgumentOutOfRangeException.
 */
using System;

namespace JScriptCodeDom
{
    /// <summary>
    /// Simple Expression object
    /// </summary>
    public class CodeSimpleExpression : CodeExpression
    {
        /// <summary>
        /// Expression as a string
        /// </summary>
        public string Code;

        public CodeSimpleExpression(string code)
        {
            // The text is kept unchanged and passed straight to writer.Write when output is
            // produced.
            Code = code;
        }

        public override void WriteCode(CodeWriter writer)
        {
            writer.Write(Code);
        }

        #region Child Helper Methods
        
        public override int ChildCount { get { return 0; } }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        #endregion
    }
}
