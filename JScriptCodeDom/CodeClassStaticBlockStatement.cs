/*
 * Represents a static initialization block inside a class body, written as the static keyword
 * followed by its block.
 */
namespace JScriptCodeDom
{
    public class CodeClassStaticBlockStatement : CodeStatement
    {
        public CodeBlock Block;

        public CodeClassStaticBlockStatement(CodeBody parent)
        {
            Block = new CodeBlock(parent);
        }

        protected override void WriteStatementCode(CodeWriter writer)
        {
            writer.Write("static");
            Block.WriteCode(writer, true);
        }

        public override int ChildCount { get { return 1; } }
        /// <summary>
        /// Both child accessors ignore the index and address Block, the single child.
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
