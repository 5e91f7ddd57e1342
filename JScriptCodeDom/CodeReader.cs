/*
 * Turns script source text into a stream of tokens for a parser. The constructor first runs the
 * text through the nested ScriptingDecoder. ReadToken then skips blanks and looks at the current
 * char to choose a helper that reads a string, a template piece, a regular expression, a number, a
 * name, a comment or an operator, and these helpers advance the shared position p. A template
 * literal spans several calls: a backtick opens it and can raise stringTemplateDeepth, and a later
 * '}' read while stringTemplateReadPart is set resumes the template until the closing backtick
 * lowers the depth again. PeekToken, PeekNextToken and SavePosition/LoadPosition let callers look
 * ahead by restoring p and the depth. Line and context helpers turn a position into text for
 * messages, and Dispose drops the text so that later reads throw.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace JScriptCodeDom
{
    // This is a custom code reader, use to parse front end code
    public class CodeReader : TextReader
    {
        // code text
        string s;

        // code length
        int l;

        // code current position
        int p;

        // for string template `${}${}`
        int stringTemplateDeepth;

        // for quick find line number
        int[] _codelines;

        // read string template part, if deep then true else false
        internal bool stringTemplateReadPart;

        // is keyword as identity, like a member function name or variable name
        // precondition: IsKeyword(keyword) == true
        public static bool CanDoAsIdentity(string keyword)
        {
            // Returns true only for the words listed here, all of which are also in the keyword
            // list, so a parser may accept them as member or variable names; any other string,
            // keyword or not, gives false.
            switch (keyword)
            {
                case "static":
                case "protected":
                case "private":
                case "public":
                case "async":
                case "await":
                case "yield":
                case "package":
                case "implements":
                case "interface":
                case "goto":

                case "set":
                case "get":
                case "of":
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Lookup set built from keywords on the first IsKeyword call; every value stored is true
        /// and only whether a key is present matters.
        /// </summary>
        static Dictionary<string, bool> _keywordmap;

        // Test whether a name is a keyword
        public static bool IsKeyword(string name)
        {
            // A null name throws at once, before the lazy map is built or searched.
            if (name == null) throw new ArgumentNullException("name");

            bool _;
            // The map is built under a lock with a second check, so when several threads call this
            // at first use, only one thread builds it; it is published only once it is full.
            if (_keywordmap == null)
            {
                // The static keywords list serves as the lock object, so all callers synchronize
                // on the same instance.
                lock (keywords)
                {
                    if (_keywordmap == null)
                    {
                        var map = new Dictionary<string, bool>();
                        foreach (var k in keywords)
                        {
                            map[k] = true;
                        }
                        _keywordmap = map;
                    }
                }
            }
            // The default string comparer is ordinal and case-sensitive, so "If" or "TRUE" are not
            // keywords.
            return _keywordmap.TryGetValue(name, out _);
        }

        // New a new CodeReader with special code, code will be read from code->start
        public CodeReader(string code)
        {
            if (code == null) throw new ArgumentNullException("code");

            // decode code ...
            code = ScriptingDecoder.Decode(code);

            // The decoded text is what gets stored, so Position, line numbers and context strings
            // refer to it rather than to the string passed in; p and the template depth start at 0
            // as field defaults.
            this.s = code;
            this.l = s.Length;
        }

        // Get special position code context
        public string GetSourceContext(int radius = 60)
        {
            // After Dispose the text is null, and an empty string is returned instead of an
            // exception.
            if (this.s == null) return "";

            // The window is clamped to the text: with p = 100 and radius 60 it covers chars 40 to
            // 159, and with p = 20 it starts at 0, so only 20 chars come before the marker.
            int start = Math.Max(0, p - radius);
            int end = Math.Min(l, p + radius);

            string front = s.Substring(start, p - start);
            // At or past the end nothing follows p, so only the front part is shown before the
            // marker.
            string behind = p < l ? s.Substring(p, end - p) : "";

            return front + ">>>[HERE]<<<" + behind;
        }

        // Get special position line
        public string GetPositionDescription(int lineoffset, out int line, out int column)
        {
            // A closed reader and a position at or past the end both report -1 for line and
            // column.
            if (s == null || p >= l)
            {
                line = -1;
                column = -1;
                return " at END ";
            }

            // eidx starts at -1 so the first pass searches from index 0.
            line = 0;
            int eidx = -1;
            int sidx = eidx + 1;

            // The loop counts the '\n' chars before p, so a '\n' at p itself still belongs to the
            // current line. sidx ends as the start of p's line, and the column is 0-based.
            while (true)
            {
                sidx = eidx + 1;
                eidx = s.IndexOf('\n', sidx);
                if (eidx == -1 || eidx >= p) break;
                line++;
            }
            column = p - sidx;

            return "Line " + (line + 1 + lineoffset) + ", Char " + (p - sidx);
        }

        // Get special position line number
        public int GetLineNumber(int lineoffset, int p)
        {
            // The parameter p hides the field p, so this reports the line of any given offset, not
            // of the reader's own position; offsets at or past the end give -1.
            if (s == null || p >= l)
            {
                return -1;
            }

            // The table of line ends is built on first use from the current text and then kept for
            // the life of the reader.
            if (_codelines == null)
            {
                // This code is for debug fast
                string[] lines = s.Split('\n');
                _codelines = new int[lines.Length];
                int c = 0;
                for (int i = 0; i < lines.Length; i++)
                {
                    // Each entry is the offset just past line i's '\n', which is where line i + 1
                    // starts; for "ab\ncd" the table is [3, 6], the last entry counting one past
                    // the text's length.
                    c = c + 1 + lines[i].Length;
                    _codelines[i] = c;
                }
            }

            // The scan stops at the first line whose entry is greater than p; for "ab\ncd" and p =
            // 4, entry 0 (3) is not greater and entry 1 (6) is, so j = 1.
            int j = 0;
            for (; j < _codelines.Length; j++)
            {
                if (_codelines[j] > p)
                {
                    break;
                }

                // When the entry 1000 lines ahead is still below p, none of those lines can hold
                // p, so j moves 999 ahead and the loop's j++ makes the step 1000; the 100 and 10
                // steps below work the same way for shorter distances.
                if (j < _codelines.Length - 1000 - 1 && _codelines[j + 1000] < p)
                {
                    j += 999;
                    continue;
                }

                if (j < _codelines.Length - 100 - 1 && _codelines[j + 100] < p)
                {
                    j += 99;
                    continue;
                }

                if (j < _codelines.Length - 10 - 1 && _codelines[j + 10] < p)
                {
                    j += 9;
                    continue;
                }
            }
            // j is 0-based, so 1 is added before lineoffset; the example above gives 2 +
            // lineoffset.
            return j + 1 + lineoffset;
        }

        // Get the code of near current position
        public string DesignTimeNearCode
        {
            get
            {
                // Returns null rather than throwing once closed, like DesignTimeNextCode.
                if (s == null) return null;

                // Up to 10 chars before p and 30 from p on, clamped to the text; for p = 5 in a
                // 20-char text that is chars 0 to 19.
                int start = Math.Max(0, p - 10);
                int end = Math.Min(l, p + 30);

                return s.Substring(start, end - start);
            }
        }

        // Get the code of after current position
        public string DesignTimeNextCode
        {
            get
            {
                if (s == null) return null;
                // Up to 100 chars from p on; at the end of the text the result is an empty string.
                int start = Math.Max(0, p);
                int end = Math.Min(l, p + 100);

                return s.Substring(start, end - start);
            }
        }

        // Get all code
        public string Code
        {
            get { return s; }
        }

        // Get current position, (from start 0 )
        public int Position
        {
            get { return p; }
        }

        // Save current position, postion and template deepth
        public ReaderPosition SavePosition()
        {
            // Only the position and the template depth are captured; stringTemplateReadPart is not
            // part of the saved state.
            return new ReaderPosition { Position = p, TemplateDepth = stringTemplateDeepth };
        }

        // Load position, last time save by SavePosition()
        public void LoadPosition(ReaderPosition cookie)
        {
            // Restoring both values together keeps the depth matching p, so a '}' read after the
            // restore is treated as it was at the save.
            this.p = cookie.Position;
            this.stringTemplateDeepth = cookie.TemplateDepth;
        }

        // close reader
        protected override void Dispose(bool disposing)
        {
            // Dropping the text marks the reader closed: members that call CheckClosed throw
            // afterwards, and the context helpers return empty text or null.
            s = null;
            base.Dispose(disposing);
        }

        // Assert reader not closed
        void CheckClosed()
        {
            if (s == null) throw new Exception("CodeReader Closed");
        }

        // Assert reader not at end
        void CheckNotEOF()
        {
            CheckClosed();
            // Checks closed first, then that at least one char remains at p.
            if (p >= l) throw new Exception("End Of The String");
        }

        // Peek the current char, p not change
        public override int Peek()
        {
            CheckClosed();

            // Follows the TextReader contract of -1 at the end of the text; p does not move.
            if (p >= l) return -1;

            return s[p];
        }

        // Peek offset char
        int PeekOffset(int offset)
        {
            CheckClosed();
            // Negative offsets look behind p; an index outside the text on either side gives -1
            // rather than an exception.
            int i = p + offset;
            if (i < 0) return -1;
            if (i >= l) return -1;
            return s[i];
        }

        // Read current char, pointer add 1
        char ReadChar()
        {
            CheckClosed();
            // Unlike Read, running off the end throws, so helpers built on ReadChar fail on
            // truncated input.
            if (p >= l) throw new Exception("Unexpected End");
            return s[p++];
        }

        // Peek offset char
        char PeekChar(int offset)
        {
            CheckClosed();
            // The message tells whether the missing char lay ahead of p or behind it; in ReadToken
            // the operator branches that use PeekChar throw "Unexpected End" when the operator is
            // the last char of the text.
            int r = PeekOffset(offset);
            if (r == -1)
            {
                if (offset >= 0) throw new Exception("Unexpected End");
                throw new Exception("Unexpected Position");
            }
            return (char)r;
        }

        // Read current char, pointer add 1
        // if end of string, return -1
        public override int Read()
        {
            CheckClosed();

            // At the end -1 is returned and p stays put; otherwise the char at p is returned after
            // p moves past it.
            if (p >= l) return -1;
            p++;
            return s[p - 1];
        }

        // Read a line, NewLine char include in result
        // if end of string, return null
        public override string ReadLine()
        {
            CheckClosed();

            if (p >= l) return null;

            // The result keeps its '\n' and any '\r' before it; a last line without '\n' is read
            // through ReadToEnd, which moves p to the end.
            int i = s.IndexOf('\n', p);
            if (i == -1) return ReadToEnd();
            string r = s.Substring(p, i + 1 - p);
            p = i + 1;
            return r;
        }

        // Read til end, if aleady at end, return null
        public override string ReadToEnd()
        {
            CheckClosed();

            if (p >= l) return null;

            string val;

            // From position 0 the stored string is returned whole instead of a substring.
            if (p == 0)
            {
                val = s;
            }
            else
            {
                val = s.Substring(p, l - p);
            }
            // After this p equals the length, so a second call returns null.
            p = l;
            return val;
        }

        // Peek a token, not forward reader
        public CodeToken PeekToken(bool previsexpression)
        {
            CheckClosed();
            // The position and template depth are saved before reading and put back in the finally
            // block, so the reader is unchanged whether the token is read or an exception is
            // thrown.
            int deepth = stringTemplateDeepth;
            int pos = p;
            try
            {
                return ReadToken(previsexpression);
            }
            finally
            {
                stringTemplateDeepth = deepth;
                p = pos;
            }
        }

        // Peek a token, not forward reader
        public CodeToken PeekNextToken(bool previsexpression)
        {
            CheckClosed();
            int deepth = stringTemplateDeepth;
            int pos = p;
            try
            {
                // The first token is read only to get past it; both reads use the same
                // previsexpression, and the state is restored as in PeekToken.
                ReadToken(previsexpression);
                return ReadToken(previsexpression);
            }
            finally
            {
                stringTemplateDeepth = deepth;
                p = pos;
            }
        }

        // Skip line breaks and blanks, return the count of LineBreak
        public int SkipLineBreaks()
        {
            CheckClosed();
            // Blanks are skipped once, before the first break, so the count covers '\n' chars that
            // follow each other directly: "\n\n x" returns 2 and leaves p on the space, and a
            // blank between two breaks ends the count.
            SkipBlank();
            int linebreakcount = 0;
            while (p < l)
            {
                if (s[p] != '\n')
                {
                    return linebreakcount;
                }
                p++;
                linebreakcount++;
            }
            return linebreakcount;
        }

        // Skip blank, return the count of skiped char
        int SkipBlank()
        {
            CheckClosed();
            int old = p;

            // Blank here means tab, space, '\r' and the four listed char codes; '\n' is not blank
            // because ReadToken turns it into a LineBreak token. The returned count is used by the
            // '/' branch of ReadToken.
            for (; p < l; p++)
            {
                switch (s[p])
                {
                    case '\t':
                    case (char)160:
                    case (char)187:
                    case (char)191:
                    case (char)239:
                    case ' ':
                    case '\r':
                        continue;
                }
                break;
            }
            return p - old;
        }

        /// <summary>
        /// Accepts a backslash followed only by spaces, tabs or char 160 and then a line break
        /// ("\r", "\r\n" or "\n"); on success p moves past the break and true is returned. Any
        /// other char after the blanks, or the end of the text, gives false and leaves p on the
        /// backslash.
        /// </summary>
        bool TryReadLooseLineContinuation()
        {
            CheckClosed();
            if (p >= l || s[p] != '\\') return false;

            int i = p + 1;
            while (i < l)
            {
                char c = s[i];
                if (c == ' ' || c == '\t' || c == 160)
                {
                    i++;
                    continue;
                }

                // A "\r\n" pair counts as one break, so its '\n' is not read again as a second
                // LineBreak token.
                if (c == '\r')
                {
                    i++;
                    if (i < l && s[i] == '\n') i++;
                    p = i;
                    return true;
                }

                if (c == '\n')
                {
                    p = i + 1;
                    return true;
                }

                return false;
            }

            return false;
        }

        // Read next token, may be comment or code, comment will not skiped
        public CodeToken ReadToken(bool previsexpression)
        {
            // Blanks are skipped first, so a token never starts on a space or tab; at the end
            // CodeToken.None comes back instead of an exception.
            CheckClosed();
            SkipBlank();
            if (p >= l)
            {
                return CodeToken.None;
            }

            int i;
            CodeToken r;

            char c = s[p];
            switch (c)
            {
                // Line continuation or escaped identity
                case '\\':
                    // A backslash that ends a line is returned as a LineBreak token, the same as a
                    // plain '\n'.
                    if (TryReadLooseLineContinuation())
                    {
                        return new CodeToken(CodeTokenType.LineBreak);
                    }
                    if (this.PeekOffset(1) == 'u')
                    {
                        string ikw = ReadWord();
                        if (!IsKeyword(ikw))
                            return new CodeToken(CodeTokenType.Identity, ikw);
                        else
                            return new CodeToken(CodeTokenType.Keyword, ikw);
                    }
                    else
                    {
                        throw new Exception("Unexpected Char '" + c + "'");
                    }

                // LineBreak
                case '\n':
                    // Each '\n' is its own token; a '\r' before it was already skipped as blank.
                    p++;
                    return new CodeToken(CodeTokenType.LineBreak);

                // Quote Query Block
                case '(':
                    p++;
                    return new CodeToken(CodeTokenType.QuoteStart);
                case ')':
                    p++;
                    return new CodeToken(CodeTokenType.QuoteEnd);

                // Array Query
                case '[':
                    p++;
                    return new CodeToken(CodeTokenType.BracketStart);
                case ']':
                    p++;
                    return new CodeToken(CodeTokenType.BracketEnd);

                // Colon ":"
                case ':':
                    p++;
                    return new CodeToken(CodeTokenType.Colon);

                // Semicolon ";"
                case ';':
                    p++;
                    return new CodeToken(CodeTokenType.Semicolon);

                // Question "?" and "??"
                case '?':
                    // Reads the longest of "?", "??" and "??=": "a ?? b" gives "??", while "a ? b
                    // : c" gives a Question token. A '?' followed by '.' is not joined; the dot
                    // comes as its own Dot token.
                    p++;
                    i = PeekOffset(0);
                    if (i == '?')
                    {
                        p++;
                        if (PeekOffset(0) == '=')
                        {
                            p++;
                            // "??="
                            return new CodeToken(CodeTokenType.Operator, "??=");
                        }

                        return new CodeToken(CodeTokenType.Operator, "??");
                    }
                    return new CodeToken(CodeTokenType.Question);

                // Comment or RegExp or Operator
                case '/':
                    // A '/' or '*' right after makes a comment, which is returned as a token
                    // rather than skipped. Otherwise previsexpression decides: false means no
                    // operand came before, so the slash starts a regular expression; true means it
                    // divides.
                    i = PeekOffset(1);
                    if (i == '/' || i == '*')
                    {
                        return new CodeToken(CodeTokenType.Comment, ReadComment());
                    }

                    if (!previsexpression)
                    {
                        return new CodeToken(CodeTokenType.RegExp, ReadRegExp());
                    }

                    // After the slash, blanks are skipped; if some were, i is read again at the
                    // new position, and if none were, i already holds the char now at p. So "a / =
                    // b" also yields "/=".
                    p++;
                    if (SkipBlank() != 0)
                    {
                        i = PeekOffset(0);
                    }

                    r = new CodeToken(CodeTokenType.Operator);
                    if (i == '=')
                    {
                        p++;
                        r.Value = "/=";
                    }
                    else
                    {
                        r.Value = "/";
                    }
                    return r;

                // StringTemplate
                case '`':
                    // A backtick starts a new template literal here, also inside a ${ } part of
                    // another one; the depth counter tracks how many templates are open.
                    return ReadString96_Begin();

                // }, StringTemplate
                case '}':
                    // A '}' continues a template only when the flag is set and at least one
                    // template is open; with either missing it is a plain BlockEnd.
                    if (stringTemplateReadPart && stringTemplateDeepth != 0)
                    {
                        return ReadString96_Next();
                    }
                    p++;
                    return new CodeToken(CodeTokenType.BlockEnd);

                // Block
                case '{':
                    p++;
                    return new CodeToken(CodeTokenType.BlockStart);

                // String
                case '\"':
                case '\'':
                    {
                        // The token value is the decoded text, stored with its quote char. p -
                        // start is the full length including both quotes, so the backslash search
                        // covers only the chars between them; for a quoted a followed by backslash
                        // and n, Value ends in a real newline while Raw keeps the backslash and
                        // the n.
                        int start = p;
                        var str = new CodeToken(CodeTokenType.String, ReadString(), c);
                        if (p - start >= 2 && s.IndexOf('\\', start + 1, p - start - 2) >= 0)
                        {
                            // only if the raw text contains backslash do we need raw.
                            str.Raw = s.Substring(start + 1, p - start - 2);
                        }
                        return str;
                    }

                // . or ...
                case '.':
                    // A digit after the dot makes a number such as ".5", three dots make the
                    // spread operator, and anything else is member access; two dots followed by
                    // something else give one Dot and leave the second dot for the next call.
                    i = PeekOffset(1);
                    if (i >= '0' && i <= '9')
                    {
                        return new CodeToken(CodeTokenType.Number, ReadNumber());
                    }

                    if (i == '.' && PeekOffset(2) == '.')
                    {
                        p += 3;
                        return new CodeToken(CodeTokenType.Operator, "...");
                    }

                    p++;
                    return new CodeToken(CodeTokenType.Dot);

                // Comma
                case ',':
                    p++;
                    return new CodeToken(CodeTokenType.Comma);

                // Assign or Operator (=, ==, ===, =>)
                case '=':
                    // "==" and "===" are operators, "=>" gives a LambdaArrow token, and a lone '='
                    // is an Operator with value "=" that leaves the next char unread. PeekChar
                    // here needs a char after the '='.
                    p++;
                    i = PeekChar(0);
                    if (i == '=')
                    {
                        p++;
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, "===");
                        }
                        return new CodeToken(CodeTokenType.Operator, "==");
                    }
                    else if (i == '>')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.LambdaArrow);
                    }
                    else
                    {
                        return new CodeToken(CodeTokenType.Operator, "=");
                    }

                // Operator "-=" "-" "--"
                case '-':
                    // '-', '+' and '^' test the next char with Peek, which returns -1 at the end,
                    // so these operators may be the last char of the text.
                    p++;
                    i = Peek();
                    if (i == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "-=");
                    }
                    else if (i == '-')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "--");
                    }
                    else
                    {
                        return new CodeToken(CodeTokenType.Operator, "-");
                    }

                // Operator "+=" "+" "++"
                case '+':
                    p++;
                    i = Peek();
                    if (i == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "+=");
                    }
                    else if (i == '+')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "++");
                    }
                    else
                    {
                        return new CodeToken(CodeTokenType.Operator, "+");
                    }

                // Xor "^"
                case '^':
                    p++;
                    i = Peek();
                    if (i == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "^=");
                    }
                    return new CodeToken(CodeTokenType.Operator, "^");

                // Multiple "*=" "*"
                case '*':
                    // The '*' forms are told apart by the chars that follow: '=' gives "*=", and a
                    // second '*' gives "**" or, with a following '=', "**=". PeekChar throws when
                    // a '*' is the last char of the text.
                    p++;
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "*=");
                    }
                    if (PeekChar(0) == '*')
                    {
                        p++;
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, "**=");
                        }
                        return new CodeToken(CodeTokenType.Operator, "**");
                    }
                    return new CodeToken(CodeTokenType.Operator, "*");

                // Mod "%="  "%"
                case '%':
                    p++;
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "%=");
                    }
                    return new CodeToken(CodeTokenType.Operator, "%");

                // Not "!=" "!=="  "!"
                case '!':
                    p++;
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, "!==");
                        }
                        return new CodeToken(CodeTokenType.Operator, "!=");
                    }
                    return new CodeToken(CodeTokenType.Operator, "!");

                // Regex Match "~=", Operator "~"
                case '~':
                    p++;
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "~=");
                    }
                    return new CodeToken(CodeTokenType.Operator, "~");

                // Or "||=" "||" "|="  "|"
                case '|':
                    p++;
                    if (PeekChar(0) == '|')
                    {
                        p++;
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, "||=");
                        }
                        return new CodeToken(CodeTokenType.Operator, "||");
                    }
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "|=");
                    }
                    return new CodeToken(CodeTokenType.Operator, "|");

                // And "&&=" "&&"  "&="  "&"
                case '&':
                    p++;
                    if (PeekChar(0) == '&')
                    {
                        p++;
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, "&&=");
                        }
                        return new CodeToken(CodeTokenType.Operator, "&&");
                    }
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "&=");
                    }
                    return new CodeToken(CodeTokenType.Operator, "&");

                // ">>>="  ">>>"  ">>="  ">>"  ">="  ">"
                case '>':
                    // Each further '>' is tried before '=', so ">>>=" is found by reading '>'
                    // three times and then '='; ">>=", ">=" and the shorter forms take the same
                    // path with fewer steps.
                    p++;
                    if (PeekChar(0) == '>')
                    {
                        p++;
                        if (PeekChar(0) == '>')
                        {
                            p++;
                            if (PeekChar(0) == '=')
                            {
                                p++;
                                return new CodeToken(CodeTokenType.Operator, ">>>=");
                            }
                            return new CodeToken(CodeTokenType.Operator, ">>>");
                        }
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, ">>=");
                        }
                        return new CodeToken(CodeTokenType.Operator, ">>");
                    }
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, ">=");
                    }
                    return new CodeToken(CodeTokenType.Operator, ">");

                // "<<<="  "<<<" ,,,
                case '<':
                    p++;
                    if (PeekChar(0) == '<')
                    {
                        p++;
                        if (PeekChar(0) == '<')
                        {
                            p++;
                            if (PeekChar(0) == '=')
                            {
                                p++;
                                return new CodeToken(CodeTokenType.Operator, "<<<=");
                            }
                            return new CodeToken(CodeTokenType.Operator, "<<<");
                        }
                        if (PeekChar(0) == '=')
                        {
                            p++;
                            return new CodeToken(CodeTokenType.Operator, "<<=");
                        }
                        return new CodeToken(CodeTokenType.Operator, "<<");
                    }
                    if (PeekChar(0) == '=')
                    {
                        p++;
                        return new CodeToken(CodeTokenType.Operator, "<=");
                    }

                    {
                        // After the '<<' and '<=' tests fail, "<%" and "<!--" are checked; p steps
                        // back onto the '<' so the reader methods see the opening chars they
                        // verify. "<!" without two dashes after it stays a '<' operator.
                        if (PeekChar(0) == '%')
                        {
                            p--;
                            return new CodeToken(CodeTokenType.AspNetExpression, ReadAspNetExpression());
                        }
                        else if (PeekChar(0) == '!' && PeekOffset(1) == '-' && PeekOffset(2) == '-')
                        {
                            p--;
                            return new CodeToken(CodeTokenType.HtmlComment, ReadHtmlComment());
                        }
                    }

                    return new CodeToken(CodeTokenType.Operator, "<");

                // Xml Namespace "@"
                case '@':
                    p++;
                    return new CodeToken(CodeTokenType.Operator, "@");

                // #...
                case '#':
                    {
                        // Only at the very start of the text is "#!" read as a comment line; it
                        // stops before '\r' or '\n', so the break still comes as its own token.
                        if (p == 0 && PeekOffset(1) == '!')
                        {
                            int first = p;
                            while (p < l && s[p] != '\n' && s[p] != '\r')
                            {
                                p++;
                            }
                            return new CodeToken(CodeTokenType.Comment, s.Substring(first, p - first));
                        }
                    }

                    // Elsewhere '#' is joined with the following name into one identity, so "#x"
                    // gives "#x"; ReadWord throws if no name char follows.
                    p++;
                    return new CodeToken(CodeTokenType.Identity, "#" + ReadWord());

                default:
                    // Number
                    if (c >= '0' && c <= '9')
                    {
                        // A leading digit means a number; a '.' followed by a digit was handled
                        // above.
                        return new CodeToken(CodeTokenType.Number, ReadNumber());
                    }

                    // Identity or Keyword
                    if (c == '_' || c == '$' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c > 127)
                    {
                        // Name chars are '_', '$', ASCII letters and any char above 127. A word is
                        // a keyword only if it is in the keyword list exactly, so "get" and "of"
                        // come back as Keyword, and a parser checks CanDoAsIdentity to accept them
                        // as names.
                        string str = ReadWord();
                        if (IsKeyword(str))
                        {
                            return new CodeToken(CodeTokenType.Keyword, str);
                        }
                        else
                        {
                            return new CodeToken(CodeTokenType.Identity, str);
                        }
                    }


                    // Any other char, such as a control char, ends tokenizing with an exception.
                    throw new Exception("Unexpected Char '" + c + "'");
            }
        }

        // Read Html Comment
        string ReadHtmlComment()
        {
            // Called with p on '<'; the four opening chars are checked, the text up to "-->" is
            // returned without either marker, and p moves past "-->". For "<!-- a -->" the result
            // is " a "; a missing "-->" throws.
            CheckNotEOF();
            if (ReadChar() != '<') throw new Exception("current char is not '<'");
            if (ReadChar() != '!') throw new Exception("current char is not '!'");
            if (ReadChar() != '-') throw new Exception("current char is not '-'");
            if (ReadChar() != '-') throw new Exception("current char is not '-'");
            int p2 = s.IndexOf("-->", p);
            if (p2 == -1) throw new Exception(" '-->' not found ");
            string r = s.Substring(p, p2 - p);
            p = p2 + 3;
            return r;
        }

        // Read Asp.Net expression <% ...%>
        string ReadAspNetExpression()
        {
            // Example: "<%= x %>" returns "= x " and leaves p after "%>"; a missing "%>" throws.
            CheckNotEOF();
            if (ReadChar() != '<') throw new Exception("current char is not '<'");
            if (ReadChar() != '%') throw new Exception("current char is not '%'");
            int p2 = s.IndexOf("%>", p);
            if (p2 == -1) throw new Exception(" '%>' not found ");
            string r = s.Substring(p, p2 - p);
            p = p2 + 2;
            return r;
        }

        // Read Regular Expression
        string ReadRegExp()
        {
            // Read moves p past the opening slash, which is also copied into the result, so the
            // returned text keeps its slashes and flags: "/a+/g" comes back as written.
            CheckNotEOF();
            if (Read() != '/') throw new Exception("current char is not '/' ");

            // inclass tracks a [ ] set, in which a '/' is an ordinary char and does not end the
            // expression, so "/[/]/" is one token.
            bool inclass = false;
            StringBuilder b = new StringBuilder();
            b.Append('/');

            while (p < l)
            {
                char c = s[p];
                // A regular expression may not span lines; reaching '\r' or '\n' before the
                // closing slash throws.
                if (c == '\r' || c == '\n') throw new Exception("RegExp have line break");

                // A backslash and the char after it are copied as a pair, so an escaped '/' or ']'
                // ends neither the expression nor the set.
                if (c == '\\')
                {
                    b.Append('\\');
                    p++;
                    b.Append(s[p]);
                }
                else if (inclass)
                {
                    if (c == ']') inclass = false;
                    b.Append(c);
                }
                else if (c == '[')
                {
                    inclass = true;
                    b.Append(c);
                }
                else if (c == '/')
                {
                    b.Append('/');
                    p++;
                    // flags follow as an identity or keyword token
                    {
                        // Flags are taken as the identifier or keyword token that follows the "/"
                        // directly, so in "/a/ in o" the "in" stays an operator.
                        CodeTokenType type = PeekToken(false).Type;
                        if (p < l && !char.IsWhiteSpace(s[p]) && (type == CodeTokenType.Identity || type == CodeTokenType.Keyword))
                        {
                            b.Append(ReadToken(true).Value);
                        }
                        return b.ToString();
                    }
                }
                else
                {
                    b.Append(c);
                }

                p++;
            }

            // Reaching the end of the text before the closing slash throws.
            throw new Exception(" Unexpected End ");
        }

        //
        static CodeToken NewTemplateToken(CodeTokenType type, string raw)
        {
            // "\r\n" and lone '\r' in template raw text become '\n' before both the cooked Value
            // and Raw are made from it, so the token's Raw never holds '\r'.
            string raw2 = raw.Replace("\r\n", "\n").Replace("\r", "\n");
            return new CodeToken(type, StringTemplateRawToString(raw2)) { Raw = raw2 };
        }

        /// <summary>
        /// Builds the cooked value of template text by applying backslash escapes: a backslash that
        /// is the last char is dropped, an escaped line break adds nothing, and a backslash before
        /// t adds a tab.
        /// </summary>
        static string StringTemplateRawToString(string raw)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < raw.Length; i++)
            {
                var ch = raw[i];
                if (ch != '\\') { sb.Append(ch); continue; }
                if (i + 1 >= raw.Length) break;
                switch (ch = raw[++i])
                {
                    case '\n': continue;
                    case 'n': sb.Append('\n'); continue;
                    case 't': sb.Append('\t'); continue;
                    case 'r': sb.Append('\r'); continue;
                    case 'b': sb.Append('\b'); continue;
                    case 'f': sb.Append('\f'); continue;
                    case 'v': sb.Append('\v'); continue;
                    case '0':
                        // \0 followed by a digit is a legacy octal escape; otherwise NUL
                        if (i + 1 < raw.Length && raw[i + 1] >= '0' && raw[i + 1] <= '9') { sb.Append(ch); continue; }
                        sb.Append('\0'); continue;
                    case 'x':
                        // \x needs two hex digits after it, read as one char code; when they are
                        // not there only the 'x' is kept and the following chars are copied as
                        // plain text.
                        if (i + 2 < raw.Length && TryHex(raw, i + 1, 2, out int h)) { sb.Append((char)h); i += 2; continue; }
                        sb.Append(ch); continue;
                    case 'u':
                        int cp;
                        if (i + 1 < raw.Length && raw[i + 1] == '{')
                        {
                            int close = raw.IndexOf('}', i + 2);
                            if (close > i + 2 && TryHex(raw, i + 2, close - (i + 2), out cp) && cp <= 0x10FFFF)
                            {
                                sb.Append(char.ConvertFromUtf32(cp)); i = close; continue;
                            }
                            sb.Append(ch); continue;
                        }
                        // Without braces exactly four hex digits are needed; i moves past them so
                        // they are not copied again.
                        if (i + 4 < raw.Length && TryHex(raw, i + 1, 4, out cp)) { sb.Append((char)cp); i += 4; continue; }
                        sb.Append(ch); continue;
                    case '\r':
                        // escaped newline => line continuation, produces nothing
                        if (i + 1 < raw.Length && raw[i + 1] == '\n') i++;
                        continue;
                    default:
                        // keep any other escaped char as-is
                        sb.Append(ch); continue;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Parses len hex digits starting at at into value; false for an empty or too long range or
        /// any non-hex char. Example: "1F600" gives 1, 31, 502, 8032 and then 128512.
        /// </summary>
        static bool TryHex(string s, int at, int len, out int value)
        {
            value = 0;
            if (at + len > s.Length || len <= 0) return false;
            for (int k = 0; k < len; k++)
            {
                char c = s[at + k];
                int d;
                if (c >= '0' && c <= '9') d = c - '0';
                else if (c >= 'a' && c <= 'f') d = c - 'a' + 10;
                else if (c >= 'A' && c <= 'F') d = c - 'A' + 10;
                else return false;
                value = value * 16 + d;
            }
            return true;
        }

        // Read string96 begin `
        CodeToken ReadString96_Begin()
        {
            // Starts a template literal: p moves past the backtick and the text is scanned for the
            // next backtick, backslash or '$'. Raw text ending at a backtick gives a
            // StringTemplateSingle; text ending at "${" gives a StringTemplateBegin, p moves past
            // "${" and the depth rises by one. For `a${x}b${y}c` this returns Begin with "a".
            if (Read() != '`') throw new Exception("current char is not ` ");

            char[] escapechars = new char[] { '`', '\\', '$' };
            int pp = -1;
            int search = this.p;
            while (true)
            {
                pp = s.IndexOfAny(escapechars, search);
                if (pp == -1)
                {
                    throw new Exception(" Unexpected End for '`' ");
                }
                if (s[pp] == '`')
                {
                    string r2 = s.Substring(this.p, pp - this.p);
                    this.p = pp + 1;
                    return NewTemplateToken(CodeTokenType.StringTemplateSingle, r2);
                }
                if (s[pp] == '$' && s[pp + 1] == '{')
                {
                    string r2 = s.Substring(this.p, pp - this.p);
                    this.p = pp + 2;
                    this.stringTemplateDeepth++;
                    return NewTemplateToken(CodeTokenType.StringTemplateBegin, r2);
                }

                // if $ without { or escaped char in string, continue
                if (s[pp] == '$')
                {
                    // A '$' not followed by '{' is plain text, and the search resumes one char
                    // later.
                    search = pp + 1;
                }
                else
                {
                    // A backslash skips itself and the char after it, so an escaped backtick or
                    // "${" does not end the piece.
                    search = pp + 2;// pass the escaped char
                    if (s[search] == '\r')
                    {
                        // skip the newline introduced by escape
                        search++;
                    }
                }
            }
        }

        // Read string96 next }
        CodeToken ReadString96_Next()
        {
            // Resumes a template after the '}' that closes a ${ } part. For `a${x}b${y}c`, the '}'
            // after x gives a StringTemplatePart with "b" and keeps the depth, and the '}' after y
            // gives a StringTemplateEnd with "c" and lowers the depth back to 0.
            if (Read() != '}') throw new Exception("current char is not } ");

            char[] escapechars = new char[] { '`', '\\', '$' };
            int pp = -1;
            int search = this.p;
            while (true)
            {
                pp = s.IndexOfAny(escapechars, search);
                if (pp == -1)
                {
                    throw new Exception(" Unexpected End for '`' ");
                }
                if (s[pp] == '`')
                {
                    string r2 = s.Substring(this.p, pp - this.p);
                    this.p = pp + 1;
                    this.stringTemplateDeepth--;
                    return NewTemplateToken(CodeTokenType.StringTemplateEnd, r2);
                }
                if (s[pp] == '$')
                {
                    if (s[pp + 1] != '{')
                    {
                        search = pp + 1;
                        continue;
                    }
                    string r2 = s.Substring(this.p, pp - this.p);
                    this.p = pp + 2;
                    return NewTemplateToken(CodeTokenType.StringTemplatePart, r2);
                }
                search = pp + 2;// escape i.e. \`
                if (s[search] == '\r')
                {
                    search++;
                }
            }
        }

        // Read string96 `
        string ReadString96()
        {
            // Reads a whole template as one raw string, with no ${ } handling and no escape
            // decoding; escapes are only stepped over so an escaped backtick does not end it, and
            // p ends past the closing backtick.
            if (Read() != '`') throw new Exception("current char is not ` ");
            char[] escapechars = new char[] { '`', '\\' };
            int pp = -1;
            int search = this.p;
            while (true)
            {
                pp = s.IndexOfAny(escapechars, search);
                if (pp == -1 || s[pp] == '`') break;
                search = pp + 2;// escape i.e. \`
                if (s[search] == '\r')
                {
                    search++;
                }
            }
            if (pp == -1) throw new Exception(" Unexpected End for '`' ");

            string r = s.Substring(this.p, pp - this.p);
            this.p = pp + 1;

            return r;
        }

        // Read string from special position
        string ReadString()
        {
            // Read moves past the opening quote, which becomes the closing char to look for; the
            // other quote kind is plain text inside, so "it's" reads as it's.
            CheckNotEOF();

            char st = (char)Read();
            if (st != '\"' && st != '\'')
            {
                throw new Exception("current char is not \" or ' ");
            }

            var b = new StringBuilder();

            while (p < l)
            {
                char c = ReadChar();
                // A raw line break inside quotes throws; only a backslash right before the break
                // continues the string, and that break adds nothing.
                if (c == '\r' || c == '\n') throw new Exception("String have line break");
                if (c == st)
                {
                    return b.ToString();
                }

                if (c == '\\')
                {
                    // c is the char after the backslash; each branch moves p past it before
                    // appending what it stands for.
                    c = s[p];
                    switch (c)
                    {
                        case 'b': p++; b.Append('\b'); continue; //backspace
                        case 'f': p++; b.Append('\f'); continue; //form feed
                        case 'v': p++; b.Append('\v'); continue;
                        case 't': p++; b.Append('\t'); continue; //horizontal tab
                        // A "\r\n" after the backslash is passed over as one break.
                        case '\r':
                            // String Multi Line 
                            p++;
                            if (s[p] == '\n') p++;
                            continue;
                        case '\n':
                            p++;
                            continue; // String Multi Line
                        case 'r': p++; b.Append('\r'); continue; //carriage return
                        case 'n': p++; b.Append('\n'); continue; //newline
                        case '\\': p++; b.Append('\\'); continue;//backslash
                        case 'x':
                            p++;
                            b.Append(ReadString_Hex2());
                            continue;
                        case 'u':
                            p++;
                            if (PeekOffset(0) == '{')
                            {
                                p++;
                                int cp = 0, ndigits = 0;
                                do
                                {
                                    char h = ReadChar();
                                    if (h == '}') break;
                                    int d;
                                    if (h >= '0' && h <= '9') d = h - '0';
                                    else if (h >= 'a' && h <= 'f') d = h - 'a' + 10;
                                    else if (h >= 'A' && h <= 'F') d = h - 'A' + 10;
                                    else throw new Exception("Missing Hex Number");
                                    cp = cp * 16 + d; ndigits++;
                                    if (cp > 0x10FFFF) throw new Exception("Code point out of range");
                                } while (true);
                                if (ndigits == 0) throw new Exception("Missing Hex Number");
                                if (cp >= 0xD800 && cp <= 0xDFFF) b.Append((char)cp); // keep surrogates compatible
                                else b.Append(char.ConvertFromUtf32(cp));
                                continue;
                            }
                            // Without braces exactly four hex digits must follow; ReadString_Hex4
                            // throws on anything else.
                            b.Append(ReadString_Hex4());
                            continue;
                        default:
                            // A digit from 0 to 8 starts an escape of up to three digits read in
                            // base 8, so \101 gives 1 * 64 + 0 * 8 + 1 = 65; any other escaped
                            // char stands for itself, so \' adds a quote and \q adds q.
                            if (c >= '0' && c <= '8') // 8 digit char, c0 c1 c2
                            {
                                // \0 = 0,   \7 = 7,  \7007 = 7007
                                b.Append(ReadString_8Digit());
                                continue;
                            }
                            p++;

                            if (c == '\n')
                            {
                            }
                            else
                            {
                                b.Append(c);
                            }

                            continue;
                    }
                }

                b.Append(c);
            }

            // Reaching the end of the text before the closing quote throws.
            throw new Exception(" Unexpected End ");
        }

        // Read next 2 hex number, for example fc, 7a; 
        char ReadString_Hex2()
        {
            // Reads exactly two hex digits with ReadChar, so a short or bad escape throws; "7a"
            // gives 7 * 16 + 10 = 122.
            int[] num = new int[2];
            for (int i = 0; i < 2; i++)
            {
                char c = ReadChar();
                if (c >= '0' && c <= '9')
                {
                    num[i] = c - '0';
                }
                else if (c >= 'a' && c <= 'f')
                {
                    num[i] = c - 'a' + 10;
                }
                else if (c >= 'A' && c <= 'F')
                {
                    num[i] = c - 'A' + 10;
                }
                else
                {
                    throw new Exception("Missing Hex Number");
                }
            }
            return (char)(num[0] * 16 + num[1]);
        }

        // Read next 4 hex number, for example fcff, 7aea; 
        char ReadString_Hex4()
        {
            // Same as ReadString_Hex2 for four digits: "00e9" gives 14 * 16 + 9 = 233.
            int[] num = new int[4];
            for (int i = 0; i < 4; i++)
            {
                char c = ReadChar();
                if (c >= '0' && c <= '9')
                {
                    num[i] = c - '0';
                }
                else if (c >= 'a' && c <= 'f')
                {
                    num[i] = c - 'a' + 10;
                }
                else if (c >= 'A' && c <= 'F')
                {
                    num[i] = c - 'A' + 10;
                }
                else
                {
                    throw new Exception("Missing Hex Number");
                }
            }
            return (char)(num[0] * 16 * 16 * 16 + num[1] * 16 * 16 + num[2] * 16 + num[3]);
        }

        // Read next 8 digit number, "0"  "00"  "000"
        char ReadString_8Digit()
        {
            // Reads at most three digits from '0' to '8', each multiplying the value by 8, and
            // stops early at any other char; for "12x" it reads 1 and 2 for 1 * 8 + 2 = 10 and
            // leaves x. The caller has seen one such digit, so at least one is read.
            int value = 0;
            for (int i = 0; i < 3; i++)
            {
                char c = s[p];
                if (c < '0' || c > '8') break;
                value = value * 8 + (c - '0');
                p++;
            }
            return (char)value;
        }

        // Read comment from special position. 
        // Precondition: next 2 char is comment signal
        string ReadComment()
        {
            CheckNotEOF();

            char first = ReadChar();
            if (first != '/') throw new Exception("First Char Must Be /");

            first = ReadChar();
            if (first == '*')
            {
                // multi-line comment                
                int endsign = s.IndexOf("*/", p);
                if (endsign == -1) throw new Exception(" '*/' Not Found! ");

                string val = s.Substring(this.p - 2, endsign + 4 - this.p);
                this.p = endsign + 2;
                return val;
            }
            else if (first == '/')
            {
                // A line comment includes its "//" and its ending '\n', and p moves past that
                // '\n', so no LineBreak token comes for the line it ends; without a '\n' the rest
                // of the text is returned.
                int endsign = s.IndexOf('\n', p);
                if (endsign == -1)
                {
                    string val2 = s.Substring(p - 2);
                    p = l;
                    return val2;
                }

                string val = s.Substring(p - 2, endsign + 3 - p);
                p = endsign + 1;
                return val;
            }

            throw new Exception("Unexpected Char");
        }

        // Read next identity from special position
        string ReadWord()
        {
            CheckNotEOF();
            StringBuilder b = new StringBuilder();
            char c;

            if (!TryAppendIdentifierEscape(b))
            {
                c = ReadChar();
                if (c == '$' || c == '_' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c > 127)
                {
                    b.Append(c);
                }
                else
                {
                    throw new Exception("Unexpected Char " + c);
                }
            }

            while (p < l)
            {
                if (TryAppendIdentifierEscape(b)) continue;

                c = s[p];
                if (c == '$' || c == '_' || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c > 127)
                {
                    b.Append(c);
                    p++;
                }
                else
                {
                    if ((c >= '0' && c <= '9'))
                    {
                        b.Append(c);
                        p++;
                    }
                    else break;
                }
            }

            return b.ToString();
        }

        // identifier escape: \uXXXX  or  \u{XXXX...}
        // returns false if not a valid identifier escape
        bool TryAppendIdentifierEscape(StringBuilder sb)
        {
            // Needs a backslash and 'u' at p; on any failure p stays where it was and nothing is
            // appended, so ReadWord then treats the backslash as an unexpected char.
            if (p + 1 >= l || s[p] != '\\' || s[p + 1] != 'u') return false;
            int cp;
            if (p + 2 < l && s[p + 2] == '{')
            {
                int close = s.IndexOf('}', p + 3);
                // At least one digit must stand between the braces and the value may not pass
                // 0x10FFFF; p then moves past the '}'.
                if (close < 0 || close == p + 3) return false;
                if (!TryHex(s, p + 3, close - (p + 3), out cp) || cp > 0x10FFFF) return false;
                sb.Append(char.ConvertFromUtf32(cp));
                p = close + 1;
                return true;
            }
            // The four-digit form moves p by six: the backslash, the 'u' and four digits.
            if (!TryHex(s, p + 2, 4, out cp)) return false;
            sb.Append((char)cp);
            p += 6;
            return true;
        }

        /// <summary>
        /// A '_' counts as a separator only with a digit of the given radix on both sides: in
        /// "1_000" the '_' at 1 has '1' and '0' around it and is accepted, while in "1__0" or "1_"
        /// the number ends at the '_'.
        /// </summary>
        bool IsSeparatorBetweenDigits(int at, int radix)
        {
            if (at <= 0 || at + 1 >= l) return false;
            return IsRadixDigit(s[at - 1], radix) && IsRadixDigit(s[at + 1], radix);
        }

        static bool IsRadixDigit(char c, int radix)
        {
            if (radix == 2) return c == '0' || c == '1';
            if (radix == 8) return c >= '0' && c <= '7';
            if (radix == 16) return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
            return c >= '0' && c <= '9';
        }

        /// <summary>
        /// Removes separators before text is returned or parsed; a string without '_' is returned
        /// as it is.
        /// </summary>
        static string StripSeparators(string t)
        {
            return t.IndexOf('_') >= 0 ? t.Replace("_", "") : t;
        }

        // Read next number, from special position
        // Precondition: current char is number  
        string ReadNumber()
        {
            // Returns number text, not a numeric value: decimal, hex and bigint literals keep
            // their source form minus separators, while fractions starting with '.', binary and
            // octal values that fit in a long, and legacy octal literals come back as decimal
            // strings.
            CheckNotEOF();

            int n;
            char c = PeekChar(0);
            switch (c)
            {
                // .123
                case '.':
                    {
                        // n marks the first digit after the dot; digits, separators and an
                        // exponent with an optional sign are taken, and a second '.' or any other
                        // char ends the number.
                        n = p + 1;
                        p++;

                        while (p < l)
                        {
                            c = s[p];
                            if (c >= '0' && c <= '9')
                            {

                            }
                            else if (c == '_' && IsSeparatorBetweenDigits(p, 10))
                            {

                            }
                            else if (c == '.')
                            {
                                break;
                            }
                            else if (c == 'e' || c == 'E')
                            {
                                // An 'e' belongs to the number only when a sign or a digit follows
                                // it; otherwise the number ends before the 'e'.
                                int next = PeekOffset(1);
                                if (next == '+' || next == '-')
                                {
                                    p++;
                                }
                                else if (next < '0' || next > '9')
                                {
                                    break;
                                }
                            }
                            else break;
                            p++;
                        }

                        // The digits are parsed as "0." plus the text read, with invariant
                        // culture, so ".25" returns "0.25".
                        if (p == n) throw new Exception("Missing Number After '.' ");
                        return decimal.Parse("0." + StripSeparators(s.Substring(n, p - n)), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
                    }

                // 0x9, 0B101101, 0O567, 077, 07.8, 0123n, 0x9n
                // 9.8, 9e0, 9E0, 9e+1, 9E+1, 9e-1, 9E-1, 0.5e+3, 38._21.
                case '0':
                    // A leading '0' picks the form by the next char: x for hex, b or o for binary
                    // or octal, '.' for a plain decimal fraction, and anything else for a legacy
                    // octal such as "011".
                    int p2 = PeekOffset(1);
                    if (p2 == 'x' || p2 == 'X')
                    {
                        // Hex text is kept as written apart from separators, so "0xFF_FFn" gives
                        // "0xFFFFn"; a '_' right after the prefix ends the digits, so "0x_1"
                        // throws for missing digits, and a '.' throws.
                        n = p;
                        p += 2;
                        bool anyhex = false;
                        for (; p < l; p++)
                        {
                            c = s[p];
                            if (c >= '0' && c <= '9') anyhex = true; else if (c >= 'a' && c <= 'f') anyhex = true; else if (c >= 'A' && c <= 'F') anyhex = true;
                            else if (c == '_') { if (p == n + 2) break; if (IsSeparatorBetweenDigits(p, 16)) continue; else break; }
                            else if (c == '.') throw new Exception("Hex Number Not Support '.'");
                            else break;
                        }
                        if (!anyhex) throw new Exception("Missing Hex Number");
                        if (p < l && s[p] == 'n') p++; // 0xFFn => bigint literal
                        return StripSeparators(s.Substring(n, p - n));
                    }
                    else if (p2 == 'b' || p2 == 'B' || p2 == 'o' || p2 == 'O')
                    {
                        // Binary and octal digits are summed into a long and returned in decimal,
                        // so "0b101" gives "5" and "0o17" gives "15". If the value would pass
                        // long.MaxValue, overflow is set and the source text minus separators is
                        // returned instead, as it is for a trailing 'n'.
                        bool isB = p2 == 'b' || p2 == 'B';
                        int radix = isB ? 2 : 8;
                        char maxd = isB ? '1' : '7';
                        n = p; p += 2; // skip 0b / 0o
                        long bval = 0;
                        bool any = false;
                        bool overflow = false;
                        while (p < l)
                        {
                            c = s[p];
                            if (c >= '0' && c <= maxd) { any = true; if (bval > (long.MaxValue - (c - '0')) / radix) { overflow = true; } else bval = bval * radix + (c - '0'); }
                            else if (c == '_' && p != n + 2 && IsSeparatorBetweenDigits(p, radix)) { }
                            else break;
                            p++;
                        }
                        if (!any) throw new Exception(isB ? "Missing Binary Number" : "Missing Octal Number");
                        bool bigint = p < l && s[p] == 'n';
                        if (bigint) p++;
                        if (bigint || overflow) return StripSeparators(s.Substring(n, p - n));
                        return bval.ToString();
                    }
                    else if (p2 != '.')
                    {
                        // legacy octal: 011, 077 (no prefix)
                        n = p;
                        // Legacy octal reads digits '0' to '8' in base 8 without a prefix: "011"
                        // gives 1 * 8 + 1 = 9 and a plain "0" gives "0"; a '9' or a '.' among the
                        // digits throws.
                        int oval = 0;
                        p++;
                        while (p < l)
                        {
                            c = s[p];
                            if (c >= '0' && c <= '8') oval = oval * 8 + (c - '0');
                            else if (c == '9') throw new Exception("Could Not Use 9 For 8 Digit Number");
                            else if (c == '.') throw new Exception("Hex Number Not Support '.'");
                            else break;
                            p++;
                        }
                        // Only "0n" is allowed as a bigint in this form; a longer legacy octal
                        // followed by 'n' throws.
                        if (p < l && s[p] == 'n') // octal bigint => keep source text, like 0x...n
                        {
                            if (p - n > 1) throw new Exception("Legacy Octal BigInt Not Support");
                            p++;
                            return s.Substring(n, p - n);
                        }
                        return oval.ToString();
                    }
                    // A "0." start leaves the switch and is read by the decimal path below, so
                    // "0.5" returns "0.5".
                    break;
            }

            //  Default, 1 9
            if (c >= '0' && c <= '9')
            {
                // Decimal text is returned as written minus separators: "1_000.5e-3" gives
                // "1000.5e-3". A second '.' ends the number before it, so "1..toString()" reads
                // "1." and leaves ".toString()".
                int points = 0;
                bool anyexp = false;
                n = p;

                while (p < l)
                {
                    c = s[p];
                    if (c >= '0' && c <= '9')
                    {

                    }
                    else if (c == '_' && IsSeparatorBetweenDigits(p, 10))
                    {
                    }
                    else if (c == '.')
                    {
                        points++;
                        if (points == 2) break;
                    }
                    else if (c == 'e' || c == 'E')
                    {
                        anyexp = true;

                        // A sign right after 'e' is stepped over here and the loop's p++ passes
                        // it, so it stays part of the number.
                        if (this.PeekChar(1) == '+')
                        {
                            p++;
                        }
                        else if (this.PeekChar(1) == '-')
                        {
                            p++;
                        }
                    }
                    else break;

                    p++;
                }

                // A trailing 'n' makes a bigint and is allowed only on integer text: "123n" gives
                // "123n", while "1.5n" or "1e3n" throws.
                if (p < l && s[p] == 'n')
                {
                    // decimal bigint literal: no '.', no exponent
                    if (points != 0 || anyexp) throw new Exception("BigInt Number Requires Integer Literal");
                    p++;
                    return StripSeparators(s.Substring(n, p - n));
                }
                return StripSeparators(s.Substring(n, p - n));
            }

            // Reached only when the first char is neither a digit nor '.'.
            throw new Exception("Unknown Number");
        }

        /// <summary>
        /// Keyword list used by IsKeyword and as its lock object; it includes contextual words such
        /// as get, set, of and async, so these come back as Keyword tokens.
        /// </summary>
        static List<string> keywords = new List<string>(new[]{
            "break"  ,    "delete"    ,  "function" ,   "return"    ,  "typeof",
             "case"  ,     "do"       ,  "if"      ,   "switch"     ,  "var",
             "catch"  ,    "else"     ,  "in"       ,  "this"         , "void",
              "continue" ,  "false"   ,  "instanceof"  ,"throw"          ,"while",
              "debugger" ,   "finally"  , "new"       , "true"         , "with",
              "default",  "for"       , "null"   ,   "try"        , "let", "of", "yield",
              "async", "await",
              "enum", "static", "implements", "package", "super", "export", "import", "private", "extends", "protected",
              "class",  "interface", "public", "const", "goto", "get", "set"});

        #region  ScriptingDecoder

        /// <summary>
        /// Decodes blocks that start with "#@~^" inside the source: text outside them is copied,
        /// and each block is replaced by its decoded chars once its length header is read and its
        /// checksum matches. Decode runs as a char-by-char state machine, with sb collecting the
        /// output.
        /// </summary>
        public class ScriptingDecoder
        {
            const string marker = "#@~^";
            string code;

            public static string Decode(string code)
            {
                // Text without the marker is returned as it is, with no decoding pass.
                if (code.IndexOf(marker) == -1) return code;

                string oldcode = code;
                // Passes repeat until one gives back the text it was given, so a block whose
                // decoded chars contain another marked block is decoded as well.
                do
                {
                    oldcode = code;
                    var decoder = new ScriptingDecoder { code = oldcode };
                    decoder.Decode();
                    code = decoder.sb.ToString();
                } while (oldcode != code);
                return code;
            }

            /// <summary>
            /// Maps the char after an '@' in a block: five ASCII chars map to the fixed chars
            /// below, any other ASCII char becomes '?', and chars above 127 are kept.
            /// </summary>
            private static char Unescape(char c)
            {
                if (c > 127)
                {
                    return c;
                }
                else
                {
                    if (c == '#') return '\r';
                    if (c == '&') return '\n';
                    if (c == '!') return '<';
                    if (c == '*') return '>';
                    if (c == '$') return '@';
                    return '?';
                }
            }

            // convert a byte array into a char array
            static char[] ToChars(byte[] bs)
            {
                // Widens each byte to a char with the same value.
                var cs = new char[bs.Length];
                for (int i = 0; i < bs.Length; i++) cs[i] = (char)bs[i];
                return cs;
            }

            /// <summary>
            /// state2 is the current state of Decode, and state holds the one SKIP_ML moves to once
            /// its chars are skipped.
            /// </summary>
            enum State
            {
                Default = 0, INIT_COPY, COPY_INPUT, SKIP_ML, CHECKSUM, READLEN, DECODE, UNESCAPE, FLUSHING, DBCS, INIT_READLEN, WAIT_FOR_CLOSE
            }

            /// <summary>
            /// Read by maketrans in rows of three: row k gives, for each of the three tables, the
            /// input char that maps to output char k + 31.
            /// </summary>
            char[] rawdata = ToChars(new byte[]{
      100, 55, 105, 80, 126, 44, 34, 90, 101, 74, 69, 114, 97, 58, 91, 94, 121, 102, 93, 89,
      117, 91, 39, 76, 66, 118, 69, 96, 99, 118, 35, 98, 42, 101, 77, 67, 95, 81, 51, 126,
      83, 66, 79, 82, 32, 82, 32, 99, 122, 38, 74, 33, 84, 90, 70, 113, 56, 32, 43, 121,
      38, 102, 50, 99, 42, 87, 42, 88, 108, 118, 127, 43, 71, 123, 70, 37, 48, 82, 44, 49,
      79, 41, 108, 61, 105, 73, 112, 63, 63, 63, 39, 120, 123, 63, 63, 63, 103, 95, 81, 63,
      63, 63, 98, 41, 122, 65, 36, 126, 90, 47, 59, 102, 57, 71, 50, 51, 65, 115, 111, 119,
      77, 33, 86, 67, 117, 95, 113, 40, 38, 57, 66, 120, 124, 70, 110, 83, 74, 100, 72, 92,
      116, 49, 72, 103, 114, 54, 125, 110, 75, 104, 112, 125, 53, 73, 93, 34, 63, 106, 85, 75,
      80, 58, 106, 105, 96, 46, 35, 106, 127, 9, 113, 40, 112, 111, 53, 101, 73, 125, 116, 92,
      36, 44, 93, 45, 119, 39, 84, 68, 89, 55, 63, 37, 123, 109, 124, 61, 124, 35, 108, 67,
      109, 52, 56, 40, 109, 94, 49, 78, 91, 57, 43, 110, 127, 48, 87, 54, 111, 76, 84, 116,
      52, 52, 107, 114, 98, 76, 37, 78, 51, 86, 48, 86, 115, 94, 58, 104, 115, 120, 85, 9,
      87, 71, 75, 119, 50, 97, 59, 53, 36, 68, 46, 77, 47, 100, 107, 89, 79, 68, 69, 59,
      33, 92, 45, 55, 104, 65, 83, 54, 97, 88, 88, 122, 72, 121, 34, 46, 9, 96, 80, 117,
      107, 45, 56, 78, 41, 85, 61, 63, 81, 103, 47
    });

            /// <summary>
            /// Chooses which of the three tables decodes a char, by that char's index in the block
            /// modulo 64.
            /// </summary>
            char[] pick_encoding = ToChars(new byte[]{
      1, 2, 0, 1, 2, 0, 2, 0, 0, 2, 0, 2, 1, 0, 2, 0, 1, 0, 2, 0,
      1, 1, 2, 0, 0, 2, 1, 0, 2, 0, 0, 2, 1, 1, 0, 2, 0, 2, 0, 1,
      0, 1, 1, 2, 0, 1, 0, 2, 1, 0, 2, 0, 1, 1, 2, 0, 0, 1, 1, 2,
      0, 1, 0, 2
    });

            /// <summary>
            /// transformed[t, x] is the output for input char x under table t; entries maketrans
            /// does not set stay '\0'.
            /// </summary>
            char[,] transformed = new char[3, 128];
            /// <summary>
            /// Maps a base64 alphabet char code to its 6-bit value.
            /// </summary>
            int[] digits = new int[123];

            /// <summary>
            /// Inverts rawdata: each output code from 31 to 127 is stored at the index named by
            /// each of its three rawdata entries, with a tab (9) written in place of 31.
            /// </summary>
            void maketrans()
            {
                for (int i = 31; i <= 127; i++)
                {
                    for (int j = 0; j < 3; ++j)
                    {
                        transformed[j, rawdata[(i - 31) * 3 + j]] = (char)(i == 31 ? 9 : i);
                    }
                }
            }

            /// <summary>
            /// Fills the base64 alphabet: 'A' to 'Z' give 0 to 25, 'a' to 'z' give 26 to 51, '0' to
            /// '9' give 52 to 61, '+' gives 62 and '/' gives 63; other codes stay 0.
            /// </summary>
            void makedigits()
            {
                int i = 0;
                for (; i < 26; i++)
                {
                    digits[65 + i] = i;
                    digits[97 + i] = i + 26;
                }
                for (i = 0; i < 10; i++)
                {
                    digits[48 + i] = i + 52;
                }
                digits[43] = 62; //'+'
                digits[47] = 63; //'/'
            }

            /// <summary>
            /// Combines six base64 chars into one number by the shifts shown; Decode uses it for
            /// both the block length and the checksum.
            /// </summary>
            long decodeBase64(char[] p)
            {
                return 0L
                    + (digits[p[0]] << 2)
                    + (digits[p[1]] >> 4)
                    + ((digits[p[1]] & 0xf) << 12)
                    + ((digits[p[2]] >> 2) << 8)
                    + ((digits[p[2]] & 0x3) << 22)
                    + (digits[p[3]] << 16)
                    + ((digits[p[4]] << 2) << 24)
                    + ((digits[p[5]] >> 4) << 24);
            }

            long decodeBase64(string p)
            {
                return 0L
                    + (digits[p[0]] << 2)
                    + (digits[p[1]] >> 4)
                    + ((digits[p[1]] & 0xf) << 12)
                    + ((digits[p[2]] >> 2) << 8)
                    + ((digits[p[2]] & 0x3) << 22)
                    + (digits[p[3]] << 16)
                    + ((digits[p[4]] << 2) << 24)
                    + ((digits[p[5]] >> 4) << 24);
            }

            /// <summary>
            /// Output buffer, read by the static Decode once the instance's Decode has run.
            /// </summary>
            StringBuilder sb = new StringBuilder();

            /// <summary>
            /// Walks code once with index i: text and broken marker prefixes are copied, and for
            /// each marked block it reads a six-char length, skips two chars, decodes that many
            /// input chars while summing the output codes, reads a six-char checksum that must
            /// cancel the sum, skips six chars and copies through the next '&gt;'. The loop also
            /// ends when i reaches the end of the code, whatever the state.
            /// </summary>
            void Decode()
            {
                maketrans();
                makedigits();
                char c = (char)0;
                char[] a = new char[7];
                char[] b = new char[7];
                var state = State.Default;
                var state2 = State.Default;
                int flusher = 0;
                int s = 0;
                int n = 0;
                long h = 0;
                long osum = 0;

                state2 = State.INIT_COPY;
                int i = 0;

                while (state2 != State.Default && i < code.Length)
                {
                    switch (state2)
                    {
                        case State.INIT_COPY:
                            n = marker.Length;
                            s = 0;
                            state2 = State.COPY_INPUT;
                            break;
                        case State.WAIT_FOR_CLOSE:
                            if (code[i] == '>')
                            {
                                state2 = State.INIT_COPY;
                            }
                            sb.Append(code[i++]);
                            break;
                        case State.COPY_INPUT:
                            // s counts the marker chars matched so far; on a mismatch after a
                            // partial match, FLUSHING writes the matched prefix back and the
                            // current char is tested again from a fresh start.
                            if (code[i] == marker[s])
                            {
                                i++;
                                s++;
                            }
                            else if (s != 0)
                            {
                                flusher = 0;
                                state2 = State.FLUSHING;
                            }
                            else
                            {
                                sb.Append(code[i++]);
                            }
                            // All four marker chars matched; none of them go to the output.
                            if (s == n)
                            {
                                state2 = State.INIT_READLEN;
                            }
                            break;
                        case State.FLUSHING:
                            sb.Append(marker[flusher++]);
                            s--;
                            if (s == 0)
                            {
                                state2 = State.COPY_INPUT;
                            }
                            break;
                        // Skips n input chars and then moves to the state saved in state.
                        case State.SKIP_ML:
                            i++;
                            if (--n == 0)
                            {
                                state2 = state;
                            }
                            break;
                        case State.INIT_READLEN:
                            n = 6;
                            state2 = State.READLEN;
                            break;
                        case State.READLEN:
                            // Collects six chars into a; their value h is the number of input
                            // chars in the block, and two chars are skipped before decoding
                            // starts.
                            a[6 - n] = code[i++];
                            if (--n == 0)
                            {
                                h = decodeBase64(a);
                                s = 0;
                                n = 2;
                                state2 = State.SKIP_ML;
                                state = State.DECODE;
                            }
                            break;
                        case State.DECODE:
                            // When h reaches 0 the block is done and the six checksum chars
                            // follow.
                            if (h == 0)
                            {
                                n = 6;
                                state2 = State.CHECKSUM;
                            }
                            else
                            {
                                // '@' starts a two-char escape handled in UNESCAPE; an ASCII char
                                // goes through the table picked by its output index s; a char with
                                // bit 7 set adds nothing to the output but still counts against h.
                                if (code[i] == '@')
                                {
                                    state2 = State.UNESCAPE;
                                }
                                else if ((code[i] & 128) == 0)
                                {
                                    // Only chars written through the tables or UNESCAPE raise s
                                    // and osum, so the table choice and the checksum follow output
                                    // chars, not input chars.
                                    c = transformed[pick_encoding[s % 64], code[i]];
                                    sb.Append(c);
                                    osum += c; s++;
                                }
                                i++;
                                h--;
                            }
                            break;
                        case State.DBCS:
                            sb.Append(code[i++]);
                            state2 = State.DECODE;
                            break;
                        case State.UNESCAPE:
                            // The escaped char is mapped by Unescape and counted like any decoded
                            // char; h drops here and once more on the '@', so an escape uses two
                            // of the block's input chars.
                            c = Unescape(code[i++]);
                            sb.Append(c);
                            osum += c;
                            h--;
                            s++;
                            state2 = State.DECODE;
                            break;
                        case State.CHECKSUM:
                            // The six checksum chars are decoded and subtracted from the sum of
                            // output codes, and any remainder throws; then six more chars are
                            // skipped and copying resumes once a '>' has been copied.
                            b[6 - n] = code[i++];
                            if (--n == 0)
                            {
                                osum -= decodeBase64(b);
                                if (osum != 0)
                                {
                                    throw new Exception("Error: Incorrect checksum!");
                                }
                                s = 0;
                                n = 6;
                                state2 = State.SKIP_ML;
                                state = State.WAIT_FOR_CLOSE;
                            }
                            break;
                        default:
                            throw new Exception("Internal Error: Invalid state");
                    }

                }
            }
        }
        #endregion
    }

}
