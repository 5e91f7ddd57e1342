using System;

namespace JScriptCodeDom
{
    /// <summary>
    /// Thrown by CodeParser.Parse; the message names the line, char and context of the fault.
    /// </summary>
    public class CodeParseException : Exception
    {
        public string FileName;
        public int Line;
        public int Column;

        public CodeParseException(string message, string fileName, int line, int column, Exception inner)
            : base(message, inner)
        {
            FileName = fileName;
            Line = line;
            Column = column;
        }
    }
}
