/*
 * Builds encoded script text in the form CodeReader.ScriptingDecoder reads. The text is a header
 * with the body length, the encoded body, a checksum of the source characters and a trailer.
 */
using System;
using System.Reflection;
using System.Text;
using JScriptCodeDom;

namespace JScriptCodeDom.Tests
{
    /// <summary>
    /// Test helper: writes a script in the script-encoder format, using the decoder's own tables
    /// from CodeReader.ScriptingDecoder in reverse, so tests have encoded input to read.
    /// </summary>
    internal static class ScriptEncoder
    {
        private static char[] Table(string name)
        {
            // Reads a private instance table from a new decoder through reflection.
            FieldInfo field = typeof(CodeReader.ScriptingDecoder).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
            return (char[])field.GetValue(new CodeReader.ScriptingDecoder());
        }

        private static string Base64(long value)
        {
            // Four bytes in Base64 make eight characters ending in ==; the first six are kept, and
            // Encode appends the == itself.
            return Convert.ToBase64String(BitConverter.GetBytes((int)value)).Substring(0, 6);
        }

        public static string Encode(string script)
        {
            char[] rawdata = Table("rawdata");
            char[] pick = Table("pick_encoding");
            StringBuilder body = new StringBuilder();
            long sum = 0;
            for (int s = 0; s < script.Length; s++)
            {
                char c = script[s];
                sum += c;
                // Carriage return, line feed, <, > and @ are written as @ followed by a mark, one
                // mark per character in the same order.
                int escape = "\r\n<>@".IndexOf(c);
                if (escape >= 0)
                    body.Append('@').Append("#&!*$"[escape]);
                else
                    body.Append(rawdata[((c == '\t' ? 31 : c) - 31) * 3 + pick[s % 64]]);
            }
            // The length is that of the written body, so each escape adds two, while the checksum
            // sums the source characters.
            return "#@~^" + Base64(body.Length) + "==" + body + Base64(sum) + "==^#~@";
        }
    }
}
