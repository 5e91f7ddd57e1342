namespace JScriptCodeDom
{
    /// <summary>
    /// A saved CodeReader position: Position is the char position, TemplateDepth the string template depth.
    /// </summary>
    public struct ReaderPosition
    {
        public int Position;
        public int TemplateDepth;
    }
}
