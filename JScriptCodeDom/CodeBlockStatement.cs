/*
 * Wraps a braced block as a statement, creating the block under the given parent body and exposing
 * it as the one child that tree walks and SetChild reach.
 */
namespace JScriptCodeDom
{
    public class CodeBlockStatement : CodeStatement
    {
        public CodeBlock Block;
        public CodeBlockStatement(CodeBody parent)
        {
            Block = new CodeBlock(parent);
        }
        protected override void WriteStatementCode(CodeWriter writer)
        {
            // Passes true to the block writer, where case labels pass false.
            Block.WriteCode(writer, true);
        }
        public override int ChildCount
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// GetChild and SetChild ignore the index, since the block is the only child.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            return Block;
        }
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            Block = (CodeBlock)codeObj;
        }
    }
}
