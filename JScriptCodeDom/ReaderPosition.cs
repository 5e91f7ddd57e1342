namespace JScriptCodeDom
{
    /// <summary>
    /// A saved CodeReader position: v1 is the char position, v2 the string template depth.
    /// </summary>
    public struct ReaderPosition
    {
        public int v1;
        public int v2;
    }
}
