using System;
using System.IO;
using JScriptCodeDom;

namespace JScriptCodeDom.Example
{
    /// <summary>
    /// Reads a script, parses it into a code tree and writes the tree back out as script.
    /// Usage: example [--lines] FILE.js
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            bool lines = args.Length > 0 && args[0] == "--lines";
            if (args.Length != (lines ? 2 : 1))
            {
                Console.Error.WriteLine("usage: example [--lines] FILE.js");
                return 2;
            }
            string file = args[args.Length - 1];
            try
            {
                CodeRoot root = CodeParser.Parse(File.ReadAllText(file), file, 0, false);
                CodeWriter writer = new CodeWriter();
                writer.ShouldWriteLine = lines;
                root.WriteCode(writer);
                Console.Out.WriteLine(writer.ToString());
                return 0;
            }
            catch (CodeParseException e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
