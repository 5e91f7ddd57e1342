namespace JScriptCodeDom
{
    /// <summary>
    /// Base of the statements. Every statement ends with ";" unless SkipSemi is set, so a
    /// statement parsed without its own semicolon is still closed when written.
    /// </summary>
    public abstract class CodeStatement : CodeObject
    {
        public bool HaveLineBreak;
        public bool HaveSemicolon;
        public bool SkipSemi;
        // the order key of CodeStatementCollection.InsertPriority
        internal int _priority;

        protected abstract void WriteStatementCode(CodeWriter writer);

        public override void WriteCode(CodeWriter writer)
        {
            WriteStatementCode(writer);
            if (SkipSemi)
                return;
            writer.Write(";");
            if (writer.ShouldWriteLine)
                writer.WriteLine();
        }
    }
}
