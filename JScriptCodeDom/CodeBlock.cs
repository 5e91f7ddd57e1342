namespace JScriptCodeDom
{
    /// <summary>
    /// A list of statements, written between braces and indented one level when BlockIndent is
    /// set. The children are the statements.
    /// </summary>
    public class CodeBlock : CodeObject
    {
        public CodeBody ParentBody;
        public CodeStatementCollection Statements = new CodeStatementCollection();
        public bool BlockIndent = true;

        public CodeBlock(CodeBody parent)
        {
            ParentBody = parent;
        }

        public override void WriteCode(CodeWriter writer)
        {
            WriteCode(writer, true);
        }

        /// <summary>
        /// With bracket false the block is only indented, as the body of a case.
        /// </summary>
        public void WriteCode(CodeWriter writer, bool bracket)
        {
            if (BlockIndent)
                writer.WriteBlockStart(bracket);
            for (int i = 0; i < Statements.Count; i++)
                Statements[i].WriteCode(writer);
            if (BlockIndent)
                writer.WriteBlockEnd(bracket);
        }

        public override int ChildCount
        {
            get { return Statements.Count; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            return Statements[index];
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            Statements[index] = codeObj;
        }
    }
}
