using System.Text;

namespace JScriptCodeDom
{
    /// <summary>
    /// Gathers the written script; ToString gives it. Output is compact unless ShouldWriteLine is
    /// set, which ends each statement's line and indents blocks by four spaces a level.
    /// </summary>
    public class CodeWriter
    {
        public bool ShouldWriteLine;

        private StringBuilder _code = new StringBuilder();
        private int _level;
        private bool _lineStart;
        private string _last = "";

        /// <summary>
        /// A space is put between two identifier chars, between "++", "--" or "//" that would
        /// otherwise join, and between a regular expression's closing "/" and a name, so
        /// "typeof x", "a- -b" and "/a/ in o" keep their meaning.
        /// </summary>
        public void Write(string code)
        {
            if (string.IsNullOrEmpty(code))
                return;
            if (_lineStart)
            {
                _code.Append(' ', _level * 4);
                _lineStart = false;
            }
            else if (_code.Length > 0)
            {
                char last = _code[_code.Length - 1];
                char first = code[0];
                if ((IsIdentityChar(last) && IsIdentityChar(first)) ||
                    (last == first && (first == '+' || first == '-' || first == '/')) ||
                    (last == '/' && _last.Length > 1 && IsIdentityChar(first)))
                    _code.Append(' ');
            }
            _code.Append(code);
            _last = code;
        }

        private static bool IsIdentityChar(char c)
        {
            return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') ||
                c == '_' || c == '$' || c == '\\' || c > 127;
        }

        public void WriteLine()
        {
            _code.Append('\n');
            _lineStart = true;
        }

        public void WriteLine(string code)
        {
            Write(code);
            WriteLine();
        }

        public void WriteBlockStart(bool bracket)
        {
            if (bracket)
                Write("{");
            _level++;
            if (ShouldWriteLine)
                WriteLine();
        }

        public void WriteBlockEnd(bool bracket)
        {
            _level--;
            if (bracket)
                Write("}");
        }

        /// <summary>
        /// The value as a script string literal between two quote chars.
        /// </summary>
        public static string EncodeJScriptString(string value, char quote)
        {
            StringBuilder sb = new StringBuilder(value.Length + 2);
            sb.Append(quote);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    case '\v': sb.Append("\\v"); break;
                    case '\u2028': sb.Append("\\u2028"); break;
                    case '\u2029': sb.Append("\\u2029"); break;
                    default:
                        if (c == quote)
                            sb.Append('\\').Append(c);
                        else if (c < 32)
                            sb.Append("\\x").Append(((int)c).ToString("x2"));
                        else
                            sb.Append(c);
                        break;
                }
            }
            sb.Append(quote);
            return sb.ToString();
        }

        /// <summary>
        /// An encrypted string is written with every char as a \uXXXX escape.
        /// </summary>
        public void WriteStringExpression(string value, char quote, bool encrypted)
        {
            if (!encrypted)
            {
                Write(EncodeJScriptString(value, quote));
                return;
            }
            StringBuilder sb = new StringBuilder(value.Length * 6 + 2);
            sb.Append(quote);
            foreach (char c in value)
                sb.Append("\\u").Append(((int)c).ToString("x4"));
            sb.Append(quote);
            Write(sb.ToString());
        }

        public void WriteStringExpressionRaw(string value, char quote)
        {
            Write(quote + value + quote);
        }

        public void WriteNumberExpression(string value)
        {
            Write(value);
        }

        public override string ToString()
        {
            return _code.ToString();
        }
    }
}
