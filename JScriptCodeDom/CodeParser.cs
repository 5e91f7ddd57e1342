namespace JScriptCodeDom
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// One instance parses one block level. Fields such as the skip stack, the continuation level
    /// and the template depth belong to that instance, so a child parser created for a nested body
    /// starts with none of them, while the reader position, the root and the comment list are
    /// shared with every other instance.
    /// </summary>
    public class CodeParser
    {
        /// <summary>
        /// One entry of the skip stack: a token that ends the current expression, and what happens
        /// when it is met. With bskip true, ContinueExpressionCore hands back the left expression
        /// unchanged; with bskip false the search of the stack simply stops.
        /// </summary>
        private class TokenRule
        {
            /// <summary>
            /// Matched against the next token with the == operator in ContinueExpressionCore, as
            /// the comma, in and of rules are.
            /// </summary>
            public CodeToken token;
            /// <summary>
            /// True for every rule pushed in this class, so each match ends the expression.
            /// </summary>
            public bool bskip;
        }

        /// <summary>
        /// Decodes the escapes in one raw template text part. Escaped line breaks are dropped, and
        /// unknown escapes keep the escaped character.
        /// </summary>
        private class TemplatePartParser
        {
            /// <summary>
            /// Raw template text to decode; it must be set before Parse, which reads its Length.
            /// </summary>
            public string s;
            /// <summary>
            /// Read index into s; Parse resets it to 0 and each escape handler advances it past
            /// what it consumed.
            /// </summary>
            private int p;
            /// <summary>
            /// Length of s cached by Parse; ReadChar throws once p reaches it.
            /// </summary>
            private int l;

            /// <summary>
            /// Returns the next character and advances p. The bound check turns a truncated escape
            /// at the end of the text, such as a backslash, x and only one hex digit, into an
            /// "Unexpected End" error rather than an index error.
            /// </summary>
            private char ReadChar()
            {
                if (p >= l)
                {
                    throw new Exception("Unexpected End");
                }
                return s[p++];
            }

            /// <summary>
            /// Scans left to right, copying ordinary characters and resolving each backslash by
            /// looking at the character after it. For example, raw text a, backslash, x41, b
            /// decodes to aAb, since 4*16+1 = 65 is the code of A.
            /// </summary>
            public string Parse()
            {
                // Position and length are reset on every call, so the same instance can decode
                // another text once s is changed.
                p = 0;
                l = s.Length;
                StringBuilder sb = new StringBuilder();
                while (p < l)
                {
                    char c = ReadChar();
                    // A raw CR or LF in the template text is copied verbatim; no CRLF
                    // normalisation happens here, and only a backslash in front of a break removes
                    // it.
                    if (c == '\r' || c == '\n')
                    {
                        sb.Append(c);
                        continue;
                    }
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    // A backslash as the last character has nothing to escape.
                    if (p == l)
                    {
                        throw new Exception("Invalid template : " + s);
                    }
                    // The escaped character is peeked, not consumed. Each case below advances p
                    // itself, and the digit case leaves its digits for ReadString_8Digit to
                    // consume.
                    c = s[p];
                    switch (c)
                    {
                    case 'b':
                        p++;
                        sb.Append('\b');
                        break;
                    case 'f':
                        p++;
                        sb.Append('\f');
                        break;
                    case 'v':
                        p++;
                        sb.Append('\v');
                        break;
                    case 't':
                        p++;
                        sb.Append('\t');
                        break;
                    // A backslash before CR or CRLF is a line continuation and adds nothing to the
                    // output.
                    case '\r':
                        p++;
                        // A following LF is taken as well, so a backslash before CRLF removes all
                        // three characters from the output.
                        if (s[p] == '\n')
                        {
                            p++;
                        }
                        break;
                    case '\n':
                        p++;
                        break;
                    case 'r':
                        p++;
                        sb.Append('\r');
                        break;
                    case 'n':
                        p++;
                        sb.Append('\n');
                        break;
                    case '\\':
                        p++;
                        sb.Append('\\');
                        break;
                    case 'x':
                        p++;
                        // Exactly two hex digits must follow; ReadHexDigit throws on any other
                        // character.
                        sb.Append(ReadString_Hex2());
                        break;
                    case 'u':
                        p++;
                        sb.Append(ReadString_Hex4());
                        break;
                    default:
                        // A digit from 0 to 8 starts an octal-style escape read by
                        // ReadString_8Digit.
                        if (c >= '0' && c <= '8')
                        {
                            sb.Append(ReadString_8Digit());
                            break;
                        }
                        // Any other escaped character, such as a quote or a backtick, is kept
                        // without its backslash.
                        p++;
                        sb.Append(c);
                        break;
                    }
                }
                return sb.ToString();
            }

            /// <summary>
            /// Maps one hex digit of either case to 0..15, for example 'c' and 'C' both give 12;
            /// any other character throws.
            /// </summary>
            private int ReadHexDigit()
            {
                char c = ReadChar();
                if (c >= '0' && c <= '9')
                {
                    return c - '0';
                }
                if (c >= 'a' && c <= 'f')
                {
                    return c - 'a' + 10;
                }
                if (c >= 'A' && c <= 'F')
                {
                    return c - 'A' + 10;
                }
                throw new Exception("Missing Hex Number");
            }

            private char ReadString_Hex2()
            {
                int high = ReadHexDigit();
                int low = ReadHexDigit();
                // Two hex digits make one char, for example \x41 gives 4*16+1 = 65.
                return (char)(high * 16 + low);
            }

            private char ReadString_Hex4()
            {
                // Each step shifts the total one hex place to the left. For example, 0041 gives
                // ((0*16+0)*16+4)*16+1 = 65; four digits reach at most 65535, which always fits in
                // a char.
                int value = 0;
                // Exactly four hex digits are required; fewer raise "Unexpected End" or "Missing
                // Hex Number".
                for (int i = 0; i < 4; i++)
                {
                    value = value * 16 + ReadHexDigit();
                }
                return (char)value;
            }

            /// <summary>
            /// Reads up to three digits in base 8 and stops early at a non-digit, for example \101
            /// gives 1*64+0*8+1 = 65. The digits accepted are 0 to 8, as the check below shows.
            /// </summary>
            private char ReadString_8Digit()
            {
                int value = 0;
                for (int i = 0; i < 3; i++)
                {
                    char c = s[p];
                    if (c < '0' || c > '8')
                    {
                        break;
                    }
                    value = value * 8 + (c - '0');
                    p++;
                }
                // The cast keeps values above 255 as they are, for example digits 777 give
                // 7*64+7*8+7 = 511.
                return (char)value;
            }
        }

        /// <summary>
        /// Token source shared by this parser and every child parser; any read by one of them moves
        /// the position for all.
        /// </summary>
        private CodeReader reader;
        /// <summary>
        /// Tree root shared by all parsers; it collects every comment and counts tagged template
        /// call sites.
        /// </summary>
        private CodeRoot root;
        /// <summary>
        /// Function or script body that the statements belong to; handed to new blocks and function
        /// expressions as their enclosing body.
        /// </summary>
        private CodeBody body;
        /// <summary>
        /// Collection this parser appends to. ParseBlock compares it with body.Statements to tell
        /// the top level of a body from a nested block.
        /// </summary>
        private CodeStatementCollection statements;
        /// <summary>
        /// Node whose contents are being parsed, such as the root, a switch, a case, a class, a try
        /// or a function. InternalParseStatementCore checks its type to route case/default labels
        /// and class-member tokens.
        /// </summary>
        private CodeObject owner;
        /// <summary>
        /// Reader position at the start of the statement being parsed; copied to the statement's
        /// CharIndex.
        /// </summary>
        private int _statementpos;
        /// <summary>
        /// Stack of TokenRule entries that end an expression early. It stays null until the first
        /// push, and it is set to null on purpose inside parentheses, brackets, object literals and
        /// call arguments so their inner commas and in are parsed normally.
        /// </summary>
        private Stack _skipexps;
        /// <summary>
        /// Reader position saved at each ContinueExpressionCore step; becomes the CharIndex of a
        /// node built in that step.
        /// </summary>
        private ReaderPosition _continuepos;
        /// <summary>
        /// Level of the current continuation: "full", "binary" or "unary". It limits what
        /// ContinueExpressionCore may attach: at "unary" no binary operator, in or instanceof is
        /// taken, and only "full" allows a ternary.
        /// </summary>
        private string _continueforwhat;
        /// <summary>
        /// Start position of the primary expression being read, copied to its CharIndex.
        /// </summary>
        private int _lazypos;

        /// <summary>
        /// Parses a whole script with no file name, no line offset and no line numbers on nodes.
        /// </summary>
        public static CodeRoot Parse(string code)
        {
            return Parse(code, null, 0, false);
        }

        /// <summary>
        /// Counts the leading statements that are bare string expressions. For example, "use
        /// strict"; 'x'; f(); gives 2, and an empty collection gives 0.
        /// </summary>
        private static int DirectivePrologueEnd(CodeStatementCollection stmts)
        {
            // Stops at the first statement that is not an expression statement holding a string
            // literal, so i is both the count and the insert index.
            int i = 0;
            for (; i < stmts.Count; i++)
            {
                CodeExpressionStatement es = stmts[i] as CodeExpressionStatement;
                if (es == null || !(es.Expression is CodeStringExpression)) break;
            }
            return i;
        }

        /// <summary>
        /// Parse errors are rethrown with line, column and about 80 characters of context. The line
        /// includes lineoffset for code embedded in a larger file.
        /// </summary>
        public static CodeRoot Parse(string code, string filename, int lineoffset, bool keeplinenum)
        {
            if (code == null)
            {
                throw new ArgumentNullException("code");
            }

            // The root serves as body and owner of the top-level parser, so its leading string
            // statements count as a directive prologue in ParseBlock.
            var root = new CodeRoot();
			var p = new CodeParser(new CodeReader(code), root, root, root.Statements, root);
			try
			{
				p.ParseBlock();
			}
			catch (Exception e)
			{
                int line, column;
                // The position and source context are taken from the reader as it stood when the
                // exception was thrown, so they point at where parsing stopped.
                string message = p.reader.GetPositionDescription(lineoffset, out line, out column);
                string sourceContext = p.reader.GetSourceContext(80);

				// The reported line is the reader line plus lineoffset, and the original exception
				// is kept as the inner exception.
				throw new CodeParseException(e.Message + " , " + message + " , Context: " + sourceContext, filename, line + lineoffset, column, e);
			}
            if (root.TaggedTemplateSites > 0) {
                // When any tagged template was seen, a helper is prepended. It caches one frozen
                // strings object per call-site number, so repeated evaluation of the same site
                // returns the same object.
                var h = Parse(CodeStringTemplateExpression.TaggedTemplateHelperSource);
                // The helper goes after the leading string-literal statements, so a directive such
                // as "use strict" stays first and keeps its meaning.
                int ins = DirectivePrologueEnd(root.Statements);
                // Inserting from the last statement backwards at one fixed index leaves the
                // helper's statements in their original order.
                for (int i = h.Statements.Count - 1; i >= 0; i--) {
                    root.Statements.Insert(ins, (CodeStatement)h.Statements[i]);
                }
            }
            // Operator precedence is fixed only once every statement is in place, including the
            // inserted helper statements.
            AdjustOperatorPriority(root);
			// Sets parent links over the final tree; nodes created by the precedence pass get
			// theirs here as well.
			root.SetAsParentOfChildren();
            if (keeplinenum)
            {
                // Line numbers are assigned only on request, after the tree is final.
                root.SetLineNumberRecursive(p.reader, lineoffset);
            }
			return root;
		}

		/// <summary>
		/// All nested parsers share the reader, root and comment list; only the target statements,
		/// body and owner differ.
		/// </summary>
		private CodeParser(CodeReader codeReader, CodeRoot codeRoot, CodeBody codeBody, CodeStatementCollection codeStatements, CodeObject blockOwner)
		{
			if (codeReader == null)
			{
				throw new ArgumentNullException("codeReader");
			}
			if (codeRoot == null)
			{
				throw new ArgumentNullException("codeRoot");
			}
			if (codeBody == null)
			{
				throw new ArgumentNullException("codeBody");
			}
			if (codeStatements == null)
			{
				throw new ArgumentNullException("codeStatements");
			}
			if (blockOwner == null)
			{
				throw new ArgumentNullException("blockOwner");
			}
			this.reader = codeReader;
			this.root = codeRoot;
			this.body = codeBody;
			this.statements = codeStatements;
			this.owner = blockOwner;
		}

        /// <summary>
        /// Reads class members until ParseStatement returns null, which happens at "}" or at end of
        /// input. Unlike ParseBlock there is no directive prologue, and passing forClass makes
        /// keywords, literals and "[" go to ParseClassMemberStatement.
        /// </summary>
        private void ParseClassBlock()
        {
            while (true)
            {
                CodeStatement cs = ParseStatement(true);

                if (cs == null)
                {
                    return;
                }

                this.statements.Add(cs);
            }
        }

		/// <summary>
		/// Reads statements until a block end, the end of input or, inside a case body, the next
		/// case or default label, each of which makes ParseStatement return null. The closing token
		/// is left for the caller to check.
		/// </summary>
		private void ParseBlock()
		{
            // The leading string-literal statements of the script or of a function body form its
            // directive prologue; a plain block has none.
            bool prologue = this.statements == this.body.Statements;
			while (true)
			{
                // The first token is looked at, because a template literal also gives a string
                // expression.
                prologue = prologue && this.SkipBlanksAndPeek(false).Type == CodeTokenType.String;
				CodeStatement cs = this.ParseStatement();

                if (cs == null)
                {
                    return;
                }

                // A statement is a directive only if it is an expression statement holding a
                // string and every earlier statement was one too; the first other statement turns
                // the prologue off for the rest of the block.
                CodeStringExpression directive = prologue && cs is CodeExpressionStatement ? ((CodeExpressionStatement)cs).Expression as CodeStringExpression : null;
                prologue = directive != null;
                if (prologue)
                {
                    // For example, "use strict"; "x"; f(); marks both strings, while f(); "use
                    // strict"; marks none.
                    directive.IsDirective = true;
                }

                this.statements.Add(cs);
			}
		}

        /// <summary>
        /// Wraps InternalParseStatement and records on the node how the statement ended, through
        /// the HaveLineBreak and HaveSemicolon flags.
        /// </summary>
        private CodeStatement ParseStatement(bool forClass = false)
        {
			CodeStatement cs = this.InternalParseStatement(forClass);
            // An empty statement already consumed its own semicolon.
            if (cs is CodeEmptyStatement)
            {
                return cs;
            }

            // A line break after the statement is recorded first. A semicolon counts only when it
            // follows on the same line.
            if (this.SkipBlanks() != 0)
            {
                cs.HaveLineBreak = true;
            }

            else if (this.reader.PeekToken(false).Type == CodeTokenType.Semicolon)
            {
                cs.HaveSemicolon = true;

                // Blanks after the semicolon are looked at too, so a; followed by a newline and b
                // sets both flags on the first statement.
                this.reader.ReadToken(false);
                if (this.SkipBlanks() != 0)
                {
                    cs.HaveLineBreak = true;
                }
            }

            return cs;
        }

        /// <summary>
        /// Line breaks are dropped and comments are kept on the root; the first real token is
        /// consumed.
        /// </summary>
        private CodeToken SkipBlanksAndRead(bool previsexp)
        {
            CodeToken t;

            while (true)
            {
                // The flag tells the reader whether a value came before, which decides whether "/"
                // lexes as division or as a regular expression.
                t = this.reader.ReadToken(previsexp);

                if (t.Type == CodeTokenType.LineBreak)
                {
                    continue;
                }

                if (t.Type == CodeTokenType.Comment)
                {
                    this.root.Comments.Add(new CodeComment(t.Value));
                    continue;
                }

                return t;
            }
        }

        /// <summary>
        /// Same as SkipBlanksAndRead, but the real token stays unread.
        /// </summary>
        private CodeToken SkipBlanksAndPeek(bool previsexp)
        {
            CodeToken t;

            while (true)
            {
                t = this.reader.PeekToken(previsexp);

                if (t.Type == CodeTokenType.LineBreak)
                {
                    // Line breaks and comments are consumed with the flag false; only the final
                    // real token is peeked with the caller's flag.
                    this.reader.ReadToken(false);
                    continue;
                }

                if (t.Type == CodeTokenType.Comment)
                {
                    this.root.Comments.Add(new CodeComment(this.reader.ReadToken(false).Value));
                    continue;
                }

                return t;
            }
        }

        /// <summary>
        /// Returns how many line breaks were skipped, so callers can tell whether a statement ended
        /// on its line.
        /// </summary>
        private int SkipBlanks()
        {
            int linebreaks = 0;

            while (true)
            {
                CodeToken t = this.reader.PeekToken(false);

                if (t.Type == CodeTokenType.LineBreak)
                {
                    this.reader.ReadToken(false);
                    linebreaks++;
                    continue;
                }

                if (t.Type == CodeTokenType.Comment)
                {
                    this.root.Comments.Add(new CodeComment(this.reader.ReadToken(false).Value));
                    continue;
                }

                return linebreaks;
            }
        }

		/// <summary>
		/// Skips blanks, consumes the next token and throws unless it equals the expected one;
		/// callers pass keywords such as class or operators such as "=".
		/// </summary>
		private void ReadAndCheckToken(CodeToken equalto)
		{
			CodeToken ct = this.SkipBlanksAndRead(false);
			if (ct == equalto)
			{
				return;
			}
			throw new Exception("Unexpected Token : " + ct.ToString() + " , Requires " + equalto.ToString());
		}

		/// <summary>
		/// Checks only the token type, for punctuation such as ")" or "}" whose value does not
		/// matter.
		/// </summary>
		private void ReadAndCheckToken(CodeTokenType equalto)
		{
			CodeToken ct = this.SkipBlanksAndRead(false);
			if (ct.Type == equalto)
			{
				return;
			}
			throw new Exception("Unexpected Token : " + ct.ToString() + " , Requires " + equalto.ToString());
		}

        /// <summary>
        /// Turns one token back into source text. Strings are re-encoded with their original quote
        /// character, punctuation tokens get their symbol here, and every other token uses its own
        /// value.
        /// </summary>
        private string ModuleTokenToCode(CodeToken token)
        {
            switch (token.Type)
            {
            case CodeTokenType.String:
                return CodeWriter.EncodeJScriptString(token.Value, token.Quote);
            case CodeTokenType.BlockStart:
                return "{";
            case CodeTokenType.BlockEnd:
                return "}";
            case CodeTokenType.BracketStart:
                return "[";
            case CodeTokenType.BracketEnd:
                return "]";
            case CodeTokenType.QuoteStart:
                return "(";
            case CodeTokenType.QuoteEnd:
                return ")";
            case CodeTokenType.Comma:
                return ",";
            case CodeTokenType.Colon:
                return ":";
            case CodeTokenType.Dot:
                return ".";
            case CodeTokenType.Question:
                return "?";
            case CodeTokenType.LambdaArrow:
                return "=>";
            default:
                return token.Value;
            }
        }

        /// <summary>
        /// Closing punctuation, comma, dot and colon attach directly to the text before them.
        /// </summary>
        private bool ModuleTokenNoSpaceBefore(string token)
        {
            return token == "," || token == "}" || token == "]" ||
                token == ")" || token == "." || token == ":";
        }

        /// <summary>
        /// Opening punctuation and dot attach directly to the text after them.
        /// </summary>
        private bool ModuleTokenNoSpaceAfter(string token)
        {
            return token == "{" || token == "[" || token == "(" || token == ".";
        }

        /// <summary>
        /// Rebuilds an import/export clause as text from its tokens. It stops at a semicolon, at
        /// end of input, at the top-level "}" unless "from" follows, or at a module string unless
        /// with/assert/from follows. For example, import {a} from "m" yields {a} from "m".
        /// </summary>
        private CodeStatement ParseRawModuleStatement(string keyword, bool keywordAlreadyRead = false)
        {
            if (!keywordAlreadyRead)
            {
                // The keyword itself is not added to the text; it becomes the kind of the
                // resulting simple statement.
                ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, keyword));
            }

            StringBuilder sb = new StringBuilder();
            string previous = null;
            int blockDepth = 0;

            for (; ; )
            {
                CodeToken t = this.reader.ReadToken(false);
                if (t.Type == CodeTokenType.None || t.Type == CodeTokenType.Semicolon)
                {
                    break;
                }

                string value = this.ModuleTokenToCode(t);
                // Tokens that carry no text are dropped and do not change the spacing or the
                // previous token.
                if (string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // A space is added between tokens except before closing punctuation and after
                // opening punctuation or ".", so "{" "a" "}" joins as {a}.
                if (sb.Length > 0 && !this.ModuleTokenNoSpaceBefore(value) && !this.ModuleTokenNoSpaceAfter(previous))
                {
                    sb.Append(" ");
                }
                sb.Append(value);
                previous = value;

                if (t.Type == CodeTokenType.BlockStart)
                {
                    blockDepth++;
                    continue;
                }
                else if (t.Type == CodeTokenType.BlockEnd)
                {
                    // The depth never goes below zero, so a stray "}" still reaches the end
                    // checks.
                    if (blockDepth > 0)
                    {
                        blockDepth--;
                    }
                    if (blockDepth != 0)
                    {
                        continue;
                    }

                    CodeToken next = this.reader.PeekToken(false);
                    if (next.Type != CodeTokenType.None && next.Value == "from")
                    {
                        // For example, in export {a} from "m" the "}" is followed by from, so
                        // reading goes on to the module string.
                        continue;
                    }
                    if (next.Type == CodeTokenType.Semicolon)
                    {
                        // A semicolon right after the clause is consumed here, since the loop ends
                        // before reaching it.
                        this.reader.ReadToken(false);
                    }
                    break;
                }
                else if (blockDepth == 0 && t.Type == CodeTokenType.String)
                {
                    CodeToken next = this.reader.PeekToken(false);
                    // A module string followed by with or assert keeps going, so import x from "m"
                    // with { type: "json" } takes in the attribute block, and its closing "}" at
                    // depth 0 then ends the clause.
                    if (next.Type != CodeTokenType.None && (next.Value == "with" || next.Value == "assert" || next.Value == "from"))
                    {
                        continue;
                    }
                    if (next.Type == CodeTokenType.Semicolon)
                    {
                        this.reader.ReadToken(false);
                    }
                    break;
                }
            }

            // The whole clause is stored as one simple expression of text; for example import {a}
            // from "m" becomes kind import with text {a} from "m".
            return new CodeSimpleStatement(keyword, new CodeSimpleExpression(sb.ToString()));
        }

        /// <summary>
        /// Peeks at the token after async or static: "(", ";", "}" or "=" mean the word is itself
        /// the member name, as in static() {} or static = 1.
        /// </summary>
        private bool IsModifierTheMemberName()
        {
            CodeToken t = SkipBlanksAndPeek(false);
            return t.Type == CodeTokenType.QuoteStart || t.Type == CodeTokenType.Semicolon ||
                t.Type == CodeTokenType.BlockEnd || t.Value == "=";
        }

        private bool IsDecoratorToken(CodeToken token)
        {
            return token.Type == CodeTokenType.Operator && token.Value == "@";
        }

        private CodeExpressionCollection ParseDecoratorList()
        {
            CodeExpressionCollection decorators = new CodeExpressionCollection();

            while (true)
            {
                CodeToken t = SkipBlanksAndPeek(false);
                if (!IsDecoratorToken(t))
                {
                    return decorators;
                }

                this.reader.ReadToken(false);
                CodeExpression exp = this.ParseFullExpression(true, false);
                if (exp == null)
                {
                    throw new Exception("decorator requires an expression");
                }
                decorators.Add(exp);
            }
        }

        /// <summary>
        /// Appends in source order; the source collection itself is not changed.
        /// </summary>
        private void AddDecorators(CodeExpressionCollection target, CodeExpressionCollection source)
        {
            for (int i = 0; i < source.Count; i++)
            {
                target.Add((CodeExpression)source[i]);
            }
        }

        /// <summary>
        /// Reads one member name: identifiers and keywords become identifiers, string and number
        /// literals stay literals, and [expr] becomes a one-item bracket array, the form used
        /// throughout for computed names.
        /// </summary>
        private CodeExpression ParseClassElementName()
        {
            CodeToken t = SkipBlanksAndRead(false);

            if (t.Type == CodeTokenType.Identity || t.Type == CodeTokenType.Keyword)
            {
                return new CodeIdentityExpression(t.Value);
            }
            if (t.Type == CodeTokenType.String)
            {
                return new CodeStringExpression(t.Value, t.Quote);
            }
            if (t.Type == CodeTokenType.Number)
            {
                return new CodeNumberExpression(t.Value);
            }
            if (t.Type == CodeTokenType.BracketStart)
            {
                CodeExpression n = ParseFullExpression(true, false);
                ReadAndCheckToken(CodeTokenType.BracketEnd);
                return new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { n }));
            }

            throw new Exception("Not support class element name token " + t.ToString());
        }

        /// <summary>
        /// The decorators wrap whatever member follows, whether it turns out to be a method or a
        /// field.
        /// </summary>
        private CodeStatement ParseDecoratedClassMemberStatement()
        {
            CodeExpressionCollection decorators = ParseDecoratorList();
            if (decorators.Count == 0)
            {
                throw new Exception("decorated class member requires decorator");
            }
            return new CodeDecoratedStatement(decorators, ParseClassMemberStatement());
        }

        private CodeStatement ParseDecoratedClassStatement(CodeExpressionCollection decorators, bool exportAlreadyRead)
        {
            if (decorators == null)
            {
                decorators = new CodeExpressionCollection();
            }

            // With export already read, decorators may follow it, as in "export @d class".
            if (exportAlreadyRead)
            {
                CodeToken tNext = SkipBlanksAndPeek(false);
                if (IsDecoratorToken(tNext))
                {
                    AddDecorators(decorators, ParseDecoratorList());
                }
            }

            CodeToken t = SkipBlanksAndPeek(false);
            // Decorators may come before export; the decorators after it are appended.
            if (!exportAlreadyRead && t.Type == CodeTokenType.Keyword && t.Value == "export")
            {
                this.reader.ReadToken(false);
                exportAlreadyRead = true;

                CodeToken tNext = SkipBlanksAndPeek(false);
                if (IsDecoratorToken(tNext))
                {
                    AddDecorators(decorators, ParseDecoratorList());
                }
                t = SkipBlanksAndPeek(false);
            }

            if (decorators.Count == 0)
            {
                throw new Exception("decorated class requires decorator");
            }
            if (t.Type != CodeTokenType.Keyword || t.Value != "class")
            {
                throw new Exception("decorators are only supported on class declarations and class members");
            }

            // ParseClassStatement is told whether export was consumed, so it does not look for it
            // again.
            return new CodeDecoratedStatement(decorators, ParseClassStatement(exportAlreadyRead));
        }

        /// <summary>
        /// Tokens that can begin a member name after a modifier, including "[" for computed names.
        /// </summary>
        private bool IsClassElementNameStart(CodeToken token)
        {
            return token.Type == CodeTokenType.Identity || token.Type == CodeTokenType.Keyword ||
                token.Type == CodeTokenType.String || token.Type == CodeTokenType.Number ||
                token.Type == CodeTokenType.BracketStart;
        }


        private CodeStatement InternalParseStatement(bool forClass = false)
        {
            // _statementpos is shared by nested statement parses, so it is saved and restored to
            // give each statement its own start index.
            int oldstatementpos = _statementpos;

            CodeStatement s;

            try
            {
                s = InternalParseStatementCore(forClass);

                if (s != null)
                {
                    s.CharIndex = _statementpos;
                }
            }
            finally
            {
                _statementpos = oldstatementpos;
            }

            return s;
        }

		/// <summary>
		/// Peeks one token and dispatches on its type; line breaks, comments and stray commas loop
		/// back for the next token. Each branch consumes its own tokens. A null result means the
		/// current block has ended, and the closing token is left unread.
		/// </summary>
		private CodeStatement InternalParseStatementCore(bool forClass = false)
		{
			CodeToken t;

			for (; ; )
			{
                // The start position is re-taken on every loop pass, so skipped line breaks,
                // comments and commas are not counted in the statement's index.
                _statementpos = reader.Position;

				t = this.reader.PeekToken(false);
				switch (t.Type)
				{
				case CodeTokenType.None:
					return null;
				case CodeTokenType.Keyword:
                    {
                        if (forClass)
                        {
                            return ParseClassMemberStatement();
                        }

                        // "default: break;" is valid inside a switch ; without this guard the
                        // `default` case falls through ParseLabelStatement() and errors out as
                        // "Missing statement after label".
                        if (this.reader.PeekNextToken(true).Type == CodeTokenType.Colon)
                        {
                            // A keyword followed by ":" is a label, except "case"/"default"
                            // directly inside a switch or case body.
                            string labelKw = t.Value;
                            if ((labelKw == "default" || labelKw == "case") &&
                                (this.owner is CodeSwitchStatement || this.owner is CodeCaseStatement))
                            {
                                // fall through to the keyword switch below
                            }
                            else
                            {
                                return ParseLabelStatement();
                            }
                        }

                        switch (t.Value)
                        {
                        case "var":
                            return this.ParseVarStatement("var");
                        case "const":
                            return this.ParseVarStatement("const");
                        case "let":
                            return this.ParseVarStatement("let");
                        case "with":
                            return this.ParseWithStatement();
                        case "function":
                            // Parsed in statement mode, so function f(){}(x) stays a declaration
                            // and is not read as a call.
                            return ParseFullExpression(true, true, true).CreateStatement();
                        case "if":
                            return this.ParseIfStatement();
                        case "do":
                            return this.ParseDoWhileStatement();
                        case "while":
                            return this.ParseWhileStatement();
                        case "for":
                            return this.ParseForStatement();
                        case "switch":
                            return this.ParseSwitchStatement();
                        case "case":
                        case "default":
                            // Inside a switch body each case becomes its own statement. Inside a
                            // case body the next case keyword ends that body by returning null.
                            if (this.owner is CodeSwitchStatement)
                            {
                                return this.ParseCaseStatement();
                            }
                            if (this.owner is CodeCaseStatement)
                            {
                                return null;
                            }
                            throw new Exception("Require switch block!");
                        case "true":
                        case "false":
                        case "null":
                        case "void":
                        case "new":
                        case "this":
                        case "typeof":
                        case "super":
                        case "await":
                            // An await that starts "await using name =" is a declaration; any
                            // other await, and every other keyword in this group, begins an
                            // expression statement.
                            if (t.Value == "await" && IsUsingDeclarationStart(true))
                            {
                                return ParseUsingStatement(true);
                            }
                            return ParseFullExpression(true, true).CreateStatement();
                        case "delete":
                            this.reader.ReadToken(false);
                            // The operand is a full expression with commas allowed, stored under a
                            // simple statement of kind delete.
                            return new CodeSimpleStatement(t.Value, this.ParseFullExpression(false, true));
                        case "throw":
                            this.reader.ReadToken(false);
                            // A line break right after "throw" is rejected because no semicolon
                            // may be inserted there.
                            if (this.reader.SkipLineBreaks() > 0)
                            {
                                throw new Exception("Missing expression after throw");
                            }
                            return new CodeSimpleStatement(t.Value, this.ParseFullExpression(false, true));
                        case "break":
                        case "continue":
                        case "return":
                            this.reader.ReadToken(false);
                            // After break/continue/return, a line break ends the statement, so the
                            // value on the next line is not taken as an operand.
                            if (this.reader.SkipLineBreaks() > 0)
                            {
                                return new CodeSimpleStatement(t.Value, null);
                            }
                            return new CodeSimpleStatement(t.Value, ParseFullExpression(false, true));
                        case "try":
                            return this.ParseTryStatement();
                        case "debugger":
                            this.reader.ReadToken(false);
                            // debugger takes no operand.
                            return new CodeSimpleStatement(t.Value, null);
                        case "class":
                            return ParseClassStatement(false);
                        case "export":
                            this.reader.ReadToken(false);
                            // "export @dec class" is routed through the decorator path with export
                            // already read.
                            if (IsDecoratorToken(this.reader.PeekToken(false)))
                            {
                                return ParseDecoratedClassStatement(new CodeExpressionCollection(), true);
                            }
                            // The token after export picks the form; it is only peeked, so the
                            // called parser can read it itself.
                            switch (this.reader.PeekToken(false).Value)
                            {
                            case "class":
                                return ParseClassStatement(true);
                            case "var":
                                {
                                    // Both flags are true, so ParseVarStatement marks the
                                    // statement as exported without expecting export again.
                                    return ParseVarStatement("var", true, true);
                                }
                            case "const":
                                {
                                    return ParseVarStatement("const", true, true);
                                }
                            case "let":
                                {
                                    return ParseVarStatement("let", true, true);
                                }
                            case "default":
                                {
                                    this.reader.ReadToken(false);
                                    CodeToken ctnext = this.reader.PeekToken(false);
                                    // A function or async default export is parsed in statement
                                    // mode, so a trailing "(" is not taken as a call.
                                    if (ctnext.Value == "function" || ctnext.Value == "async")
                                    {
                                        return new CodeSimpleStatement("export default", this.ParseFullExpression(true, true, true));
                                    }
                                    return new CodeSimpleStatement("export default", this.ParseFullExpression(true, true));
                                }
                            default:
                                {
                                    // "export *" and "export { ... }" are kept as raw text, not as
                                    // trees.
                                    if (this.reader.PeekToken(false).Value == "*" || this.reader.PeekToken(false).Type == CodeTokenType.BlockStart)
                                    {
                                        return ParseRawModuleStatement("export", true);
                                    }

                                    CodeToken ct = this.reader.PeekToken(false);
                                    if (ct.Value == "function" || ct.Value == "async")
                                    {
                                        return new CodeSimpleStatement("export", this.ParseFullExpression(true, true, true));
                                    }
                                    else{
                                        return new CodeSimpleStatement("export",  this.ParseFullExpression(true, true));
                                    }

                                }
                            }
                        case "import":
                            // Every statement that begins with import is kept as raw text; import
                            // inside an expression is read by ParseLazyExpression instead.
                            return ParseRawModuleStatement("import", false);
                        case "async":
                            // async followed by function is a declaration in statement mode; any
                            // other async falls to the CanDoAsIdentity check below.
                            if (this.reader.PeekNextToken(true).Value == "function")
                            {
                                return ParseFullExpression(true, true, true).CreateStatement();
                            }
                            break;
                        case "get":
                        case "set":
                        case "static":
                            // get, set and static start a member only when the owner is a class;
                            // elsewhere they fall to the CanDoAsIdentity check.
                            if (this.owner is CodeClassStatement)
                            {
                                return ParseClassMemberStatement();
                            }
                            if (this.owner is CodeClassExpression)
                            {
                                return ParseClassMemberStatement();
                            }
                            break;
                        }
                        // Contextual keywords that may serve as identifiers fall back to
                        // expression statements.
                        if (CodeReader.CanDoAsIdentity(t.Value))
                        {
                            return ParseFullExpression(true, true).CreateStatement();
                        }
                        throw new Exception("Unexpected Keyword:" + t.Value);
                    }
				case CodeTokenType.Identity:
                    {
                        // Inside a class body every identifier starts a member, because the class
                        // parser's owner is the class itself.
                        if (this.owner is CodeClassStatement)
                        {
                            return ParseClassMemberStatement();
                        }

                        if (this.owner is CodeClassExpression)
                        {
                            return ParseClassMemberStatement();
                        }

                        // using as a plain name, such as using(x), still parses as an expression,
                        // because the lookahead needs the form "using name =".
                        if (!forClass && t.Value == "using" && IsUsingDeclarationStart(false))
                        {
                            return ParseUsingStatement(false);
                        }

                        // An identifier followed by ":" is a label such as outer: for (...).
                        if (this.reader.PeekNextToken(true).Type == CodeTokenType.Colon)
                        {
                            return ParseLabelStatement();
                        }
                        return ParseFullExpression(true, true).CreateStatement();
                    }
				case CodeTokenType.Number:
				case CodeTokenType.String:
				case CodeTokenType.BracketStart:
                    // In a class body a string, number or "[" begins a member name, as in "a"() {}
                    // or [key] = 1.
                    if (forClass)
                    {
                        return ParseClassMemberStatement();
                    }
                    else
                    {
                        return ParseFullExpression(true, true).CreateStatement();
                    }
                case CodeTokenType.StringTemplateSingle:
                case CodeTokenType.StringTemplateBegin:
				case CodeTokenType.RegExp:
				case CodeTokenType.QuoteStart:
				case CodeTokenType.AspNetExpression:
					return ParseFullExpression(true, true).CreateStatement();
				case CodeTokenType.QuoteEnd:
                    throw new Exception(" Unexpected Char : ')' ");
				case CodeTokenType.BlockStart:
                    {
                        if (forClass)
                        {
                            throw new Exception("Invalid block start at calss ");
                        }
                        // The nested block keeps the same body and owner, so case and class rules
                        // still apply inside it; only the target collection changes.
                        CodeBlockStatement block = new CodeBlockStatement(this.body);
                        this.reader.ReadToken(false);
                        new CodeParser(this.reader, this.root, this.body, block.Block.Statements, this.owner).ParseBlock();
                        this.ReadAndCheckToken(CodeTokenType.BlockEnd);
                        return block;
                    }
				case CodeTokenType.BlockEnd:
					// The "}" is left unread for the parser that opened the block.
					return null;
				case CodeTokenType.BracketEnd:
                    throw new Exception(" Unexpected Char : ']' ");
				case CodeTokenType.Operator:
                    // A decorator outside a class body must precede a class declaration;
                    // ParseDecoratedClassStatement rejects anything else.
                    if (t.Value == "@")
                    {
                        if (forClass)
                        {
                            return ParseDecoratedClassMemberStatement();
                        }
                        CodeExpressionCollection decorators = ParseDecoratorList();
                        return ParseDecoratedClassStatement(decorators, false);
                    }

                    if (t.Value == "*")
                    {
                        // A statement that starts with "*" is read as a generator member, such as
                        // *gen() {}.
                        return ParseClassMemberStatement();
                    }
                    else
                    {
                        return ParseFullExpression(true, true).CreateStatement();
                    }
				// A stray comma between statements is skipped. It is read with the value-before
				// flag, so a following "/" is treated as division.
				case CodeTokenType.Comma:
                    this.reader.ReadToken(true);
                    continue;
				case CodeTokenType.Colon:
                    throw new Exception(" Unexpected Char : ':' ");
				case CodeTokenType.Question:
                    throw new Exception(" Unexpected Char : '?' ");
				case CodeTokenType.Semicolon:
                    this.reader.ReadToken(false);
                    // A lone ";" becomes an empty statement and consumes its own semicolon, which
                    // ParseStatement relies on.
                    return new CodeEmptyStatement();
				case CodeTokenType.LineBreak:
					this.reader.ReadToken(false);
					continue;
				case CodeTokenType.Comment:
					this.reader.ReadToken(false);
					this.root.Comments.Add(new CodeComment(t.Value));
					continue;
				case CodeTokenType.HtmlComment:
                    this.reader.ReadToken(false);
                    // An HTML comment token becomes its own statement instead of going into the
                    // root comment list.
                    return new CodeHtmlCommentStatement(t.Value);
                case CodeTokenType.Dot:
                    throw new Exception(" Unexpected Char : '.' ");
                default:
                    throw new Exception("Unexpected CodeTokenType : " + t.Type.ToString());
                }
            }
        }

        // CodeReader.ReadToken(true) reads "/" as division, because a value came before it; only
        // ReadToken(false) reads a regular expression literal.
        // ReadToken(true)  : /a/.test('xxx')  ->  '/' , 'a' '/' ' ' , '.' , 'test' , '(' , "'" , 'xxx'  , "'" , ')'
        // ReadToken(false) : /a/.test('xxx')  ->   '/a/', '.' , 'test' , '(' , "'" , 'xxx' , "'" , ')'

        /// <summary>
        /// Tells whether line breaks and comments, one of them holding a line break, come before a
        /// "++" or "--". By automatic semicolon insertion that operator starts the next statement
        /// and is not a postfix on the left value, so the expression ends before the line break,
        /// which stays unread for every enclosing call. The reader position is restored.
        /// </summary>
        private bool IsUpdateOperatorOnNextLine()
        {
            ReaderPosition pos = this.reader.SavePosition();
            bool linebreak = false;
            try
            {
                while (true)
                {
                    CodeToken t = this.reader.ReadToken(true);
                    if (t.Type != CodeTokenType.LineBreak && t.Type != CodeTokenType.Comment)
                    {
                        return linebreak && (t.Value == "++" || t.Value == "--");
                    }
                    // A comment that spans lines counts as a line break too, so a, a block comment
                    // holding a newline, then ++b also splits into two statements.
                    linebreak |= t.Type == CodeTokenType.LineBreak || t.Value.IndexOf('\n') != -1;
                }
            }
            finally
            {
                this.reader.LoadPosition(pos);
            }
        }

        /// <summary>
        /// Creates the stack on first use. Each push is paired by its caller with a
        /// PopSkipExceptionToken on the same parser.
        /// </summary>
        private void PushSkipExceptionToken(CodeToken token, bool bskip)
        {
            if (this._skipexps == null)
            {
                this._skipexps = new Stack();
            }
            var tr = new TokenRule();
            tr.token = token;
            tr.bskip = bskip;

            this._skipexps.Push(tr);
        }

        /// <summary>
        /// Popping before anything was ever pushed throws, since there is no stack yet.
        /// </summary>
        private void PopSkipExceptionToken()
        {
            if (this._skipexps == null)
            {
                throw new InvalidOperationException();
            }
            this._skipexps.Pop();
        }

        /// <summary>
        /// Overload for callers outside statement position, where a function expression may be
        /// followed by a call or index.
        /// </summary>
        private CodeExpression ContinueExpression(CodeExpression leftexp, bool allowcommer)
        {
            return ContinueExpression(leftexp, allowcommer, false);
        }

        // If a function expression we are in the middle of parsing is an ambiguous
        // call-expression like 
        // > function a(n) {}(arg)
        // We need to make sure we are returning the FunctionExpression rather than
        // the CallExpression.
        // > console.log((function a(n) {}(arg)) !== (function a(n) {})(arg))
        private CodeExpression ContinueExpression(CodeExpression leftexp, bool allowcommer, bool parsingFunctionStatement)
        {
            ReaderPosition oldcontinuepos = _continuepos;
            CodeExpression s;
            try
            {
                s = ContinueExpressionCore(leftexp, allowcommer, parsingFunctionStatement);

                // CharIndex is assigned only to a newly built node. An unchanged left expression
                // keeps its own start position.
                if (s != null && s != leftexp)
                {
                    s.CharIndex = _continuepos.Position;
                }
            }
            finally
            {
                // The saved position is restored because nested ContinueExpression calls overwrite
                // the shared field.
                _continuepos = oldcontinuepos;
            }

            return s;
        }

		/// <summary>
		/// Looks at the next token and either attaches one construct to leftexp and returns the new
		/// node, or returns leftexp unchanged when the expression ends there. Callers loop until
		/// they get their argument back. Line breaks and comments are read and skipped inside the
		/// loop.
		/// </summary>
		private CodeExpression ContinueExpressionCore( CodeExpression leftexp , bool allowcommer, bool parsingFunctionStatement )
		{
            bool bBlanksChecked = false;

            for (; ; )
			{
                 // Re-saved on each pass, so after skipped line breaks and comments it points at
                 // the token that builds the node, for example the "+" of a + b.
                 _continuepos = this.reader.SavePosition();
                    
                // After a function expression in statement position, the next token is peeked as
                // if no value preceded it. This lets a following "/" lex as a regular expression
                // instead of as division.
                bool readToken = parsingFunctionStatement && leftexp is CodeFunctionExpression;
				CodeToken ct = this.reader.PeekToken( !readToken );

                // The skip stack lets an enclosing construct stop the expression at its own
                // separator, such as a comma in a var list or object literal, or "in"/"of" in a
                // for head. A matching rule with bskip true returns the left expression unchanged.
                // A matching rule with bskip false only ends the search.
                if( this._skipexps != null )
                {
                    foreach( TokenRule tr in this._skipexps )
                    {
                        // The stack is enumerated from the most recent push, and the first rule
                        // equal to the token decides.
                        if( tr.token == ct )
                        {
                            if( !tr.bskip )
                            {
                                break;
                            }
                            return  leftexp;
                        }
                    }
                }

                // The line breaks and comments before the next token are looked through once per
                // call, when the first of them is reached.
                if ((ct.Type == CodeTokenType.LineBreak || ct.Type == CodeTokenType.Comment) && !bBlanksChecked)
                {
                    if (IsUpdateOperatorOnNextLine())
                    {
                        return leftexp;
                    }
                    bBlanksChecked = true;
                }

				switch (ct.Type)
				{
				case CodeTokenType.None:
				case CodeTokenType.Identity:
				case CodeTokenType.Number:
				case CodeTokenType.String:
				case CodeTokenType.AspNetExpression:
				case CodeTokenType.RegExp:
				case CodeTokenType.BlockStart:
				case CodeTokenType.QuoteEnd:
				case CodeTokenType.BlockEnd:
				case CodeTokenType.BracketEnd:
				case CodeTokenType.Colon:
				case CodeTokenType.Semicolon:
				case CodeTokenType.HtmlComment:
					// Any token that cannot extend a value ends the expression and stays unread,
					// for example the identifier b in a, newline, b, which starts the next
					// statement.
					return leftexp;
				case CodeTokenType.Keyword:
                    switch (ct.Value)
                    {
                    case "in":
                    case "instanceof":
                        {
                            // "in" and "instanceof" bind looser than unary operators, so a unary
                            // operand stops before them.
                            if (this._continueforwhat == "unary")
                            {
                                return leftexp;
                            }
                            this.reader.ReadToken(true);
                            // The right operand is parsed at the binary level and joined here; the
                            // final grouping comes from AdjustOperatorPriority.
                            return new CodeBinaryOperatorExpression(leftexp, ct.Value, ParsePriorityExpression("binary"));
                        }
                    }
                    return leftexp;
                case CodeTokenType.StringTemplateSingle:
                case CodeTokenType.StringTemplateBegin:
                    this.reader.ReadToken(true);
                    // A template right after a value is tagged, so in tag`x` the left expression
                    // becomes the call target.
                    return ParseStringTemplate(ct, leftexp);
                case CodeTokenType.StringTemplatePart:
				case CodeTokenType.StringTemplateEnd:
                    // for template string with expression, the end part will be parse by ParseStringTemplate
                    if (parseStringTemplateDeepth > 0)
                    {
                        return leftexp;
                    }
                    throw new Exception("Unexpected string template : " + ct.Type.ToString()  + ":" +  ct.Value);  
				case CodeTokenType.QuoteStart:
                    {
                        // In statement position, function f(){}(x) must stay a declaration
                        // followed by a separate parenthesised expression, so the call is not
                        // attached.
                        if (parsingFunctionStatement)
                        {
                            if (leftexp is CodeFunctionExpression)
                            {
                                return leftexp;
                            }
                        }
                        this.reader.ReadToken(true);

                        // Inside call arguments the enclosing skip rules are suspended, so f(a, b)
                        // in a var list does not end at the inner comma. They are restored in
                        // finally, even when argument parsing throws.
                        var oldskipexps = _skipexps;
                        _skipexps = null;
                        CodeFunctionCallExpression fc;
                        try
                        {
                            fc = new CodeFunctionCallExpression(leftexp, ParseCommaSplitedCollection());
                        }
                        finally
                        {
                            _skipexps = oldskipexps;
                        }

                        // The closing ")" is required, and the call is what the caller's loop
                        // continues from, so f(a)(b) chains into two calls.
                        ReadAndCheckToken(CodeTokenType.QuoteEnd);
                        return fc;
                    }
				case CodeTokenType.BracketStart:
                    {
                        if (parsingFunctionStatement)
                        {
                            if (leftexp is CodeFunctionExpression)
                            {
                                return leftexp;
                            }
                        }
                        this.reader.ReadToken(true);
                        var oldskipexps = _skipexps;
                        _skipexps = null;
                        CodeBracketCallExpression bc;
                        try
                        {
                            bc = new CodeBracketCallExpression(leftexp, ParseCommaSplitedCollection());
                        }
                        finally
                        {
                            _skipexps = oldskipexps;
                        }
                        ReadAndCheckToken(CodeTokenType.BracketEnd);
                        // The items are a comma list, so a[i] stores one item and a[] stores none.
                        return bc;
                    }
				case CodeTokenType.Operator:
                    {
                        // While parsing a unary operand, any binary operator ends the operand, so
                        // -a * b groups as (-a) * b.
                        if (this._continueforwhat == "unary")
                        {
                            return leftexp;
                        }
                        // "!" and "~" can only be prefix operators, so they never continue a left
                        // expression.
                        if (ct.Value == "!" || ct.Value == "~")
                        {
                            return leftexp;
                        }
                        this.reader.ReadToken(true);
                        switch ( ct.Value )
                        {
                        case "--":
                        case "++":
                        case "...":
                            {
                                // Continuing at the unary level stops at the next binary operator,
                                // which the caller's own loop then attaches, so a++ + b becomes
                                // (a++) + b.
                                var upe = new CodeUnaryOperatorExpression(ct.Value, false, leftexp);
                                return ContinuePriorityExpression("unary", upe);
                            }
                        default:
                            {
                                var bin = new CodeBinaryOperatorExpression(leftexp, ct.Value, ParsePriorityExpression("binary"));
                                // SortFromLeft re-groups the chain built from the recursive right
                                // operand; the final precedence pass runs later in
                                // AdjustOperatorPriority.
                                bin.SortFromLeft();
                                return bin;
                            }
                        }
                    }
				case CodeTokenType.Comma:
                    {
                        // Without allowcommer the comma is left for the caller, as in argument
                        // lists, initializers and object values.
                        if (!allowcommer)
                        {
                            return leftexp;
                        }
                        // A comma directly followed by a closing brace, parenthesis or bracket is
                        // a trailing comma and is left for the caller.
                        CodeTokenType ctype = this.reader.PeekNextToken(false).Type;

                        if (ctype == CodeTokenType.BlockEnd ||
                            ctype == CodeTokenType.QuoteEnd ||
                            ctype == CodeTokenType.BracketEnd)
                        {
                            return leftexp;
                        }
                        this.reader.ReadToken(true);
                        // Each item is parsed without commas, and the loop gathers the rest into
                        // the same CodeCommaExpression, so a, b, c becomes one comma node rather
                        // than nested comma nodes.
                        CodeExpression exp = ParseFullExpression(true, false);
                        CodeCommaExpression commaexp = new CodeCommaExpression(leftexp, exp);
                        while (true)
                        {
                            // SkipBlanks lets a comma on the next line continue the list.
                            SkipBlanks();
                            ct = this.reader.PeekToken(true);
                            if (ct.Type != CodeTokenType.Comma)
                            {
                                break;
                            }
                            this.reader.ReadToken(true);
                            exp = ParseFullExpression(true, false);
                            commaexp.Add(exp);
                        }
                        return commaexp;
                    }
				case CodeTokenType.Question:
                    // Outside a full expression, "?" is only taken when it forms optional chaining
                    // "?."; the ternary belongs to the full-expression level.
                    if (this._continueforwhat != "full")
                    {
                        // For a?.b the "?" is read here and wraps the left side as a postfix "?"
                        // node; the next pass then reads ".b" on that node.
                        if (reader.PeekNextToken(true).Type == CodeTokenType.Dot)
                        {
                            reader.ReadToken(true);
                            return new CodeUnaryOperatorExpression("?", false, leftexp);
                        }
                        return leftexp;
                    }
                    // At the full level ParseQuestionExpression decides between a ternary and an
                    // optional chain.
                    return ParseQuestionExpression(leftexp);
				case CodeTokenType.LineBreak:
                    this.reader.ReadToken(true);
                    continue;
				case CodeTokenType.Comment:
					this.reader.ReadToken(true);
					this.root.Comments.Add(new CodeComment(ct.Value));
					continue;
				case CodeTokenType.Dot:
                    {
                        this.reader.ReadToken(true);
                        // A keyword after "." becomes a bracket access with a string key, marked
                        // FromKeywordDot so the writer can print it back as a dot access. "catch"
                        // is kept as a normal member access.
                        if (this.reader.PeekToken(true).Type == CodeTokenType.Keyword)
                        {
                            CodeToken ctk = this.reader.ReadToken(true);
                            if (ctk.Value == "catch")
                            {
                                // promise.catch stays an ordinary member access with an identifier
                                // name.
                                return new CodeMemberAccessExpression(leftexp, new CodeIdentityExpression(ctk.Value));
                            }
                            var el = new CodeExpressionCollection();
                            el.Add(new CodeStringExpression(ctk.Value));
                            // For example a.delete becomes a bracket access with the string key
                            // "delete" and FromKeywordDot set.
                            var cse = new CodeBracketCallExpression(leftexp, el);
                            cse.FromKeywordDot = true;
                            // After "?.", the flag records that the access was written with
                            // optional chaining.
                            if (leftexp is CodeUnaryOperatorExpression && ((CodeUnaryOperatorExpression)leftexp).Operator == "?")
                            {
                                cse.IsDotCall = true;
                            }
                            return cse;
                        }
                        // "?.[" and "?.(" are reached here because the "?" was already consumed as
                        // an optional-chain marker.
                        if (this.reader.PeekToken(true).Type == CodeTokenType.BracketStart)
                        {
                            this.reader.ReadToken(true);
                            var oldskipexps = _skipexps;
                            _skipexps = null;
                            CodeBracketCallExpression bacexp;
                            try
                            {
                                bacexp = new CodeBracketCallExpression(leftexp, ParseCommaSplitedCollection());
                            }
                            finally
                            {
                                _skipexps = oldskipexps;
                            }
                            // IsDotCall marks the access as written a?.[x].
                            bacexp.IsDotCall = true;
                            ReadAndCheckToken(CodeTokenType.BracketEnd);
                            return bacexp;
                        }
                        if (this.reader.PeekToken(true).Type == CodeTokenType.QuoteStart)
                        {
                            this.reader.ReadToken(true);
                            var oldskipexps = _skipexps;
                            _skipexps = null;
                            CodeFunctionCallExpression facexp;
                            try
                            {
                                facexp = new CodeFunctionCallExpression(leftexp, ParseCommaSplitedCollection());
                            }
                            finally
                            {
                                _skipexps = oldskipexps;
                            }
                            // IsOptionalCall marks the call as written f?.(x).
                            facexp.IsOptionalCall = true;
                            ReadAndCheckToken(CodeTokenType.QuoteEnd);
                            return facexp;
                        }

                        // The name after "." is read as a primary expression only; the caller's
                        // loop then attaches any call, so a.b(c) becomes a call on the member
                        // access a.b.
                        return new CodeMemberAccessExpression(leftexp, ParseLazyExpression(true));
                    }
                case CodeTokenType.LambdaArrow:
                    {
                        // The arrow function gets the current root and body as its enclosing
                        // scope.
                        var lambdafunc = new CodeFunctionExpression(this.root, this.body);
                        this.reader.ReadToken(true);
                        // Arrow parameters come from the parenthesised left side. A comma
                        // expression inside the parentheses is flattened, so (a, b) => gives two
                        // arguments.
                        var le = leftexp as CodeQuoteExpression;
                        if (le != null)
                        {
                            for (int i = 0; i < le.ChildCount; i++)
                            {
                                CodeExpression lec = le.GetChild(i) as CodeExpression;
                                var lecmex = lec as CodeCommaExpression;
                                if (lecmex == null)
                                {
                                    lambdafunc.FuncArgs.Add(lec);
                                }
                                else
                                {
                                    for (int j = 0; j < lecmex.ChildCount; j++)
                                    {
                                        lambdafunc.FuncArgs.Add(lecmex.GetChild(j) as CodeExpression);
                                    }
                                }
                            }
                        }
                        else
                        {
                            var leidt = leftexp as CodeIdentityExpression;
                            if (leidt != null)
                            {
                                lambdafunc.FuncArgs.Add(leidt);
                            }
                            else
                            {
                                throw new Exception("lambda arrow require left (...) or variable, not " + leftexp.GetType().Name + " : " + leftexp);
                            }
                        }
                        ParseLambdaFunction(lambdafunc);
                        return lambdafunc;
                    }
                default:
                    throw new Exception("Unexpected CodeTokenType : " + ct.Type.ToString());
                }
			}

		}

        /// <summary>
        /// An arrow with a brace body is parsed as statements. Otherwise the single expression
        /// becomes one return statement, so x =&gt; x+1 equals x =&gt; { return x+1 }.
        /// </summary>
        private void ParseLambdaFunction(CodeFunctionExpression func)
        {
            // SkipBlanks lets the body start on the line after "=>".
            SkipBlanks();
            func.LambdaMode = true;
            if (SkipBlanksAndPeek(false).Type == CodeTokenType.BlockStart)
            {
                func.FunctionMode = FunctionMode.LambdaBlock;

                ReadAndCheckToken(CodeTokenType.BlockStart);
                // A child parser with the function as owner and body reads the statements, so a
                // return or a nested declaration belongs to the arrow.
                new CodeParser(this.reader, this.root, func.Body, func.Body.Statements, func).ParseBlock();
                ReadAndCheckToken(CodeTokenType.BlockEnd);
            }
            else
            {
                func.FunctionMode = FunctionMode.LambdaReturn;

                // The expression body is parsed by a child parser so its owner and body are the
                // arrow function.
                var p = new CodeParser(this.reader, this.root, func.Body, func.Body.Statements, func);
                func.Body.Statements.Add(new CodeSimpleStatement("return",
                    p.ParseFullExpression(true,false)));
            }
        }

        /// <summary>
        /// Same save-and-restore of the shared start position as InternalParseStatement, here for
        /// primary expressions.
        /// </summary>
        private CodeExpression ParseLazyExpression(bool bthrowerr)
        {
            int oldlazypos = _lazypos;

            CodeExpression s;

            try
            {
                s = ParseLazyExpressionCore(bthrowerr);

                if (s != null)
                {
                    s.CharIndex = _lazypos;
                }
            }
            finally
            {
                _lazypos = oldlazypos;
            }

            return s;
        }

		/// <summary>
		/// Reads one primary operand: a literal, a name, a prefix-operator expression, a
		/// parenthesised, object or array form, a function, a class, new or yield. On a token that
		/// cannot start an operand it throws when bthrowerr is set and returns null otherwise;
		/// ParseCommaSplitedCollection relies on that null to find the end of a list.
		/// </summary>
		private CodeExpression ParseLazyExpressionCore(bool bthrowerr)
		{
            CodeToken ct;
			for (; ; )
			{
                _lazypos = reader.Position;

				ct = this.reader.PeekToken(false);
				switch (ct.Type)
				{
				case CodeTokenType.None:
                    if (bthrowerr)
                    {
                        throw new Exception("Unexpected End");
                    }
                    return null;
				case CodeTokenType.Keyword:
                    switch (ct.Value)
                    {
                        case "yield": 
                        {
                            // ES6 yield
                            CodeToken ct1 = reader.PeekNextToken(false);// star
                            this.reader.ReadToken(false);							
                            bool isGenerator=false;
                            CodeTokenType ctp1 = reader.PeekToken(false).Type;
                            // With no operand (end of statement, closing token, comma or end of
                            // input), yield returns a bare yield.
                            if(ctp1 == CodeTokenType.LineBreak || 
                                ctp1 == CodeTokenType.Semicolon||
                                ctp1 == CodeTokenType.BlockEnd||
                                ctp1 == CodeTokenType.QuoteEnd||
                                ctp1 == CodeTokenType.BracketEnd||
                                ctp1 == CodeTokenType.Comma ||
                                ctp1 == CodeTokenType.None)
                            {
                                return new CodeYieldExpression(false, null);
                            }

                            // yield* delegates: the "*" is consumed and isGenerator is set before
                            // the operand is read.
                            if(ct1.Value=="*")
                            {
                                this.reader.ReadToken(false);
                                isGenerator = true;
                            }
                            // The operand is a full expression without commas, so yield a + b
                            // yields the sum, while a comma ends it.
                            return new CodeYieldExpression( isGenerator, ParseFullExpression(true, false));
                        }
                        case "await":
                        {
                            // "await" is an operator only when an operand follows; otherwise it
                            // falls through and can act as an identifier.
                            CodeTokenType awaitNextType = reader.PeekNextToken(true).Type;
                            if (awaitNextType == CodeTokenType.Keyword ||
                                awaitNextType == CodeTokenType.Identity ||
                                awaitNextType == CodeTokenType.Number ||
                                awaitNextType == CodeTokenType.String ||
                                awaitNextType == CodeTokenType.StringTemplateSingle ||
                                awaitNextType == CodeTokenType.StringTemplateBegin)
                            {
                                reader.ReadToken(false);
                                // Only the primary operand is read here; anything written after it
                                // is attached by the caller's continuation loop.
                                return new CodeAwaitExpression(ParseLazyExpressionCore(true));
                            }
                            break;
                        }
                        case "async":
                        {
                            // z.challenge = async (options = {}) => {
                            CodeTokenType asyncNextType = reader.PeekNextToken(true).Type;
                            if (asyncNextType == CodeTokenType.Keyword || asyncNextType == CodeTokenType.Identity)
                            {
                                // async followed by a name goes to ParseFunctionExpression, which
                                // reads async as a modifier, as in async x => x + 1.
                                return ParseFunctionExpression(false);
                            }
                            else if (asyncNextType == CodeTokenType.QuoteStart)
                            {
                                // "async (" may be an async arrow or a call to something named
                                // async. The arrow parse is tried, and the position is restored if
                                // it fails.
                                ReaderPosition save = reader.SavePosition();
                                try
                                {
                                    return ParseFunctionExpression(false);
                                }
                                catch
                                {
                                    // Any failure of the arrow attempt is discarded, and async
                                    // falls through to the identifier check, as for async(x)
                                    // calling a function named async.
                                    reader.LoadPosition(save);
                                }
                            }
                            break;
                        }
                        case "function":
                        {
                            return ParseFunctionExpression(false);
                        }
                        case "import":
                            reader.ReadToken(false);
                            // import is returned as an identifier, so import(x) and import.meta
                            // become an ordinary call and member access.
                            return new CodeIdentityExpression("import");
                        case "class":
                            {
                                return ParseClassExpression();
                            }
                        case "new":
                        {
                            this.reader.ReadToken(false);
                            // "new." is kept as the identifier "new", so new.target parses as a
                            // member access.
                            if (SkipBlanksAndPeek(false).Type == CodeTokenType.Dot)
                            {
                                return new CodeIdentityExpression("new");
                            }
                            // Only the next primary expression goes under the new node; a
                            // following argument list is attached by the caller's continuation
                            // loop.
                            return new CodeNewExpression(ParseLazyExpression(true));
                        }
                        case "typeof":
                            {
                                this.reader.ReadToken(false);
                                // typeof, void and delete take a unary-level operand, so typeof a
                                // + b groups as (typeof a) + b.
                                return new CodeTypeOfExpression(ParsePriorityExpression("unary"));
                            }
                        case "void":
                            {
                                this.reader.ReadToken(false);
                                return new CodeVoidExpression(ParsePriorityExpression("unary"));
                            }
                        case "delete":
                            {
                                this.reader.ReadToken(false);
                                return new CodeDeleteExpression(ParsePriorityExpression("unary"));
                            }
                        case "false":
                        case "true":
                        case "null":
                            {
                                this.reader.ReadToken(false);
                                return new CodeSimpleExpression(ct.Value);
                            }
                        case "this":
                            {
                                reader.ReadToken(false);
                                // this and super become scope-reference nodes rather than
                                // identifiers.
                                return new CodeFunctionScopeReferenceExpression("this");
                            }
                        case "super":
                            {
                                reader.ReadToken(false);
                                return new CodeFunctionScopeReferenceExpression("super");
                            }
                    }
                    if (CodeReader.CanDoAsIdentity(ct.Value))
                    {
                        this.reader.ReadToken(false);
                        return new CodeIdentityExpression(ct.Value);
                    }
                    if (bthrowerr)
                    {
                        throw new Exception("Unexpected Keyword:" + ct.Value);
                    }
                    return null;
				case CodeTokenType.Identity:
                    this.reader.ReadToken(false);
                    if (ct.Value == "arguments" || ct.Value == "callee")
                    {
                        // arguments and callee are scope references as well, not plain
                        // identifiers.
                        return new CodeFunctionScopeReferenceExpression(ct.Value);
                    }
                    return new CodeIdentityExpression(ct.Value);
				case CodeTokenType.Number:
                    this.reader.ReadToken(false);
                    return new CodeNumberExpression(ct.Value);
				case CodeTokenType.String:
                    this.reader.ReadToken(false);
                    // SourceRaw keeps the literal as written next to its value.
                    return new CodeStringExpression(ct.Value, ct.Quote) { SourceRaw = ct.Raw };
                case CodeTokenType.StringTemplateSingle:
                case CodeTokenType.StringTemplateBegin:
                    this.reader.ReadToken(false);
                    // An untagged template passes null as the tag, which gives site number 0.
                    return ParseStringTemplate(ct, null);
                case CodeTokenType.AspNetExpression:
                    this.reader.ReadToken(false);
                    return new CodeAspNetExpression(ct.Value);
				case CodeTokenType.RegExp:
                    this.reader.ReadToken(false);
                    return new CodeSimpleExpression(ct.Value);
				case CodeTokenType.QuoteStart:
                    {
                        // Parentheses, object and array literals clear the skip rules, so their
                        // inner commas and "in" are parsed normally; the rules are restored in
                        // finally.
                        var oldskipexps = _skipexps;
                        _skipexps = null;
                        try
                        {
                            return ParseForQuoteStart();
                        }
                        finally
                        {
                            _skipexps = oldskipexps;
                        }
                    }
				case CodeTokenType.BlockStart:
                    {
                        var oldskipexps = _skipexps;
                        _skipexps = null;
                        try
                        {
                            return ParseBlockObjectExpression();
                        }
                        finally
                        {
                            _skipexps = oldskipexps;
                        }
                    }
				case CodeTokenType.BracketStart:
                    {
                        var oldskipexps = _skipexps;
                        _skipexps = null;
                        try
                        {
                            return ParseBracketArrayExpression();
                        }
                        finally
                        {
                            _skipexps = oldskipexps;
                        }
                    }
				case CodeTokenType.Operator:
                    switch (ct.Value)
                    {
                    case "*":
                        // A "*" in operand position starts a generator method such as *gen() {}.
                        return ParseFunctionExpression(false);
                    case "/":
                        throw new Exception( "RegExpression Should Parse In Reader , Or Unexpected Operator:" + ct.Value );
                    case "-":
                    case "+":
                    case "!":
                    case "~":
                    case "--":
                    case "++":
                        {
                            reader.ReadToken(false);
                            // Prefix operators take a unary-level operand as well, so !a && b
                            // keeps !a together and "&&" is attached afterwards.
                            return new CodeUnaryOperatorExpression(ct.Value, true, ParsePriorityExpression("unary"));
                        }
                    // Spread takes a whole assignment expression, not just a unary operand.
                    case "...":
                        {
                            reader.ReadToken(false);
                            return new CodeUnaryOperatorExpression(ct.Value, true, ParseFullExpression(true, false));
                        }
                    }
                    if (bthrowerr)
                    {
                        throw new Exception("Unexpected Operator:" + ct.Value);
                    }
                    return null;
				case CodeTokenType.QuoteEnd:
				case CodeTokenType.BlockEnd:
				case CodeTokenType.BracketEnd:
				case CodeTokenType.Comma:
				case CodeTokenType.Colon:
				case CodeTokenType.Question:
				case CodeTokenType.Semicolon:
				case CodeTokenType.Dot:
                    if (bthrowerr)
                    {
                        throw new Exception("Unexpected Token " + ct.ToString());
                    }
                    // A closing or separator token means there is no operand here; with bthrowerr
                    // false the null tells the caller, for example at the ")" of f().
                    return null;
				case CodeTokenType.Comment:
					this.reader.ReadToken(false);
					this.root.Comments.Add(new CodeComment(ct.Value));
					continue;
				case CodeTokenType.LineBreak:
                    this.reader.ReadToken(false);
                    continue;
                default:
                    throw new Exception("Unexpected CodeTokenType : " + ct.Type.ToString());
				}
			}
		}
        /// <summary>
        /// Decodes one raw text part of a template into a plain string node.
        /// </summary>
        private CodeStringExpression MakeCodeStringExpressionFromTemplatePart(string part)
        {
            var pp = new TemplatePartParser();
            pp.s = part;
            return new CodeStringExpression(pp.Parse());
        }

        /// <summary>
        /// Parses an embedded expression from its own text with a fresh reader but the same root,
        /// body and owner, so comments and tagged sites still go to the shared root.
        /// </summary>
        private CodeExpression MakeCodeExpressionFromTemplatePart(string exp)
        {
            var cs = new CodeStatementCollection();
            var p = new CodeParser(new CodeReader(exp), this.root, this.body, cs, this.owner);
            return p.ParseFullExpression(true, false);
        }


        // template string is one or more StringTemplateBegin/StringTemplatePart , and one QuoteEnd at the end of string
        private CodeExpression ParseStringTemplate(CodeToken token, CodeExpression templatecall)
        {
            var tsExp = new CodeStringTemplateExpression();

            // The head text before the first ${ goes into StringExpression, and its source form
            // into StringRaw.
            tsExp.StringExpression = new CodeStringExpression(token.Value);
            tsExp.StringRaw = token.Raw;

            if (token.Type == CodeTokenType.StringTemplateSingle)
            {
                // Untagged templates get site number 0. Each tagged template takes the next number
                // from the root counter, which also triggers the helper injection in Parse.
                return tsExp.ToExpression(templatecall, templatecall == null? 0 : ++root.TaggedTemplateSites);
            }

            // The depth counter lets ContinueExpressionCore stop at part tokens only while a
            // template is open.
            parseStringTemplateDeepth++;
            var tsItem = new CodeStringTemplateItem();
            while (true)
            {
                // The expression inside ${ } is parsed without commas; a comma ends it, and the
                // loop rejoins the pieces.
                var quoteExp = ParseFullExpression(true, false);

                if (tsItem.InnerExpression == null)
                {
                    tsItem.InnerExpression = quoteExp;
                }
                else
                {
                    // For example ${a, b} yields one item whose expression is the comma expression
                    // of a and b.
                    tsItem.InnerExpression = new CodeCommaExpression(tsItem.InnerExpression, quoteExp);
                }

                try
                {
                    // The flag makes the reader lex the text after "}" as template content; it is
                    // cleared in finally so a parse error cannot leave it set.
                    reader.stringTemplateReadPart = true;
                    tsItem.Suffix = reader.ReadToken(false);
                }
                finally
                {
                    reader.stringTemplateReadPart = false;
                }

                if (tsItem.Suffix.Type == CodeTokenType.Comma)
                {
                    continue;
                }

                tsItem.SuffixExpression = new CodeStringExpression(tsItem.Suffix.Value);
                tsItem.SuffixRaw = tsItem.Suffix.Raw;
                // Each item holds one ${ } expression and the text after it, so `x${a}y${b}z`
                // gives head x and items (a, y) and (b, z).
                tsExp.Items.Add(tsItem);

                if (tsItem.Suffix.Type != CodeTokenType.StringTemplateEnd)
                {
                    if (tsItem.Suffix.Type == CodeTokenType.StringTemplatePart)
                    {
                        tsItem = new CodeStringTemplateItem();
                        continue;
                    }
                    else
                    {
                        throw new Exception("Invalid token after string template : " + tsItem.Suffix.ToString());
                    }
                }
                break;
            }

            parseStringTemplateDeepth--;

            return tsExp.ToExpression(templatecall, templatecall == null ? 0 : ++root.TaggedTemplateSites);
        }

        /// <summary>
        /// Number of templates open in this parser; ContinueExpressionCore ends an expression at a
        /// part or end token only while it is above zero.
        /// </summary>
        private int parseStringTemplateDeepth = 0;

        /// <summary>
        /// Older text-based template splitter; it cuts each ${ at the first "}", so a nested brace
        /// inside an expression would split early.
        /// </summary>
        private CodeExpression ParseStringTemplateOld(string template, CodeExpression templatecall)
        {
            var stringexps = new System.Collections.Generic.List<CodeStringExpression>();
            var quoteexps = new System.Collections.Generic.List<CodeExpression>();

            var matches = new System.Collections.Generic.List<string>();

            int index = 0;
            for (; ; )
            {
                // Literal text and ${...} contents are split by plain string search, and the
                // pieces are decoded and parsed separately afterwards.
                int pos = template.IndexOf("${", index);
                if (pos == -1)
                {
                    stringexps.Add(MakeCodeStringExpressionFromTemplatePart(template.Substring(index)));
                    break;
                }
                stringexps.Add(MakeCodeStringExpressionFromTemplatePart(template.Substring(index, pos - index)));

                pos += 2;
                var p2 = template.IndexOf('}', pos);
                if (p2 == -1)
                {
                    throw new Exception("require } for content of string template");
                }
                if (pos == p2)
                {
                    throw new Exception("require expression for content of string template");
                }

                matches.Add(template.Substring(pos, p2 - pos));
                index = p2 + 1;
            }

            foreach (var qpart in matches)
            {
                CodeExpression exp = MakeCodeExpressionFromTemplatePart(qpart);
                quoteexps.Add(exp);
            }

            // With a tag, the call receives an array of the text parts followed by the
            // expressions, for example tag`a${x}b` gives tag(["a", "b"], x).
            if (templatecall != null)
            {
                var cc = new CodeExpressionCollection();
                cc.Add(new CodeBracketArrayExpression(new CodeExpressionCollection(stringexps.ToArray())));
                foreach (CodeExpression qexp in quoteexps)
                {
                    cc.Add(qexp);
                }
                return new CodeFunctionCallExpression(templatecall, cc);
            }
            else
            {
                if (stringexps.Count == 1 && quoteexps.Count == 0)
                {
                    return stringexps[0];
                }

                // Without a tag the parts are joined with "+", wrapping any expression that is not
                // a bare identifier in parentheses, so `a${x}b` becomes ("a" + x + "b").
                CodeExpression root = stringexps[0];
                for (int i = 0; i < quoteexps.Count; i++)
                {
                    CodeExpression qexp = quoteexps[i];
                    if (!(qexp is CodeIdentityExpression))
                    {
                        qexp = new CodeQuoteExpression(qexp);
                    }
                    root = new CodeBinaryOperatorExpression(root, "+", qexp);
                    root = new CodeBinaryOperatorExpression(root, "+", stringexps[i + 1]);
                }

                return new CodeQuoteExpression(root);
            }
        }

        /// <summary>
        /// Parses one operand, then continues only with what the given level allows; "unary" stops
        /// before binary operators.
        /// </summary>
        private CodeExpression ParsePriorityExpression( string forwhat )
		{
			CodeExpression ce = this.ParseLazyExpression(true);
			if (ce == null)
			{
				return null;
			}
			return ContinuePriorityExpression( forwhat , ce );
		}

        /// <summary>
        /// Attaches continuations one at a time at the given level until ContinueExpression returns
        /// its argument.
        /// </summary>
        private CodeExpression ContinuePriorityExpression(string forwhat, CodeExpression ce)
        {
            for (; ; )
            {
                // The level is reset on every pass because nested calls overwrite the shared
                // field.
                this._continueforwhat = forwhat;
                // Commas are never allowed at this level.
                var cex2 = ContinueExpression(ce, false);
                if (cex2 == ce)
                {
                    return ce;
                }
                ce = cex2;
            }
        }

        /// <summary>
        /// Repeats continuation until nothing more is attached; each step returns the same object
        /// once the expression has ended.
        /// </summary>
        private CodeExpression ParseFullExpression(bool bthrowerror, bool allowcommer)
        {
            CodeExpression ce = this.ParseLazyExpression(bthrowerror);
            if (ce == null)
            {
                return null;
            }
            for (; ; )
            {
                // The full level allows ternaries and every binary operator, in and instanceof
                // included.
                this._continueforwhat = "full";
                CodeExpression cex2 = ContinueExpression(ce, allowcommer);
                if (cex2 == ce)
                {
                    return ce;
                }
                ce = cex2;
            }
        }

        /// <summary>
        /// Same loop, but passing parsingFunctionStatement so a function declaration in statement
        /// position is not extended by a call or an index.
        /// </summary>
        private CodeExpression ParseFullExpression(bool bthrowerror, bool allowcommer, bool parsingFunctionStatement)
        {
            CodeExpression ce = this.ParseLazyExpression(bthrowerror);
            if (ce == null)
            {
                return null;
            }
            for (; ; )
            {
                this._continueforwhat = "full";
                CodeExpression cex2 = ContinueExpression(ce, allowcommer, parsingFunctionStatement);
                if (cex2 == ce)
                {
                    return ce;
                }
                ce = cex2;
            }
        }

		private void ParseToBlock(CodeBlock block)
		{
			if (block == null)
			{
				throw new ArgumentNullException("block");
			}
			// A braced body uses a child parser. Otherwise exactly one statement forms the block.
			if (this.SkipBlanksAndPeek(false).Type == CodeTokenType.BlockStart)
			{
				this.reader.ReadToken(false);
				new CodeParser(this.reader, this.root, this.body, block.Statements, this.owner).ParseBlock();
				this.ReadAndCheckToken(CodeTokenType.BlockEnd);
				return;
			}
            // A braceless body such as if (a) b(); takes exactly one statement, whose trailing
            // semicolon ParseStatement consumes.
            CodeStatement cs = ParseStatement();

            block.Statements.Add(cs);
		}


		/// <summary>
		/// Comma-separated items. A comma with no item before it adds an empty item, so [,a] keeps
		/// its hole. Parsing stops at the first token that cannot start an expression, which leaves
		/// the closing token for the caller.
		/// </summary>
		private CodeExpressionCollection ParseCommaSplitedCollection()
		{
			var cc = new CodeExpressionCollection();
            for (; ; )
            {
                if (SkipBlanksAndPeek(false).Type == CodeTokenType.Comma)
                {
                    reader.ReadToken(false);
                    cc.Add(new CodeEmptyItemExpression() );
                    continue;
                }
				// Items are parsed without commas and with bthrowerr false, so a closing token
				// ends the list: f() yields an empty collection and [a,] yields just a.
				CodeExpression exp = this.ParseFullExpression(false, false);
				if (exp == null)
				{
					break;
				}
				cc.Add(exp);
                // The comma after an item is peeked with the value-before flag, since it follows
                // an expression.
                if (this.SkipBlanksAndPeek(true).Type == CodeTokenType.Comma)
                {
                    this.reader.ReadToken(true);
                    continue;
                }
                break;
            }
			return cc;
		}

        private CodeClassExpression ParseClassExpression()
        {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "class"));

            // The name is optional for Class Expressions only.
            var cc = new CodeClassExpression(this.root, this.body);

            ParseClassExpression(cc, true);

            return cc;
        }

        /// <summary>
        /// The name is optional only for class expressions, or for exported classes where
        /// allowemptyname is the export flag. "extends" directly after "class" means no name.
        /// </summary>
        private void ParseClassExpression(CodeClassExpression cls, bool allowemptyname)
        {
            CodeToken t = SkipBlanksAndPeek(false);

            // A keyword counts as a name here too; any other token, such as "{" in class { },
            // leaves the name empty.
            if (t.Value == "extends" || (t.Type != CodeTokenType.Identity && t.Type != CodeTokenType.Keyword))
            {
                if (!allowemptyname)
                {
                    throw new Exception("miss class name");
                }
                // An empty name is stored as an identifier with empty text rather than as null.
                cls.Name = new CodeIdentityExpression("");
            }
            else
            {
                reader.ReadToken(false);
                cls.Name = new CodeIdentityExpression(t.Value);
            }

            t = SkipBlanksAndPeek(false);
            if (t.Type == CodeTokenType.Keyword && t.Value == "extends")
            {
                reader.ReadToken(false);
                t = SkipBlanksAndPeek(false);
                // The base is a full expression without commas that ends at "{", so extends mix(A,
                // B) stays one call.
                cls.BaseName = ParseFullExpression(true, false);
            }

            ReadAndCheckToken(CodeTokenType.BlockStart);
            // Class members are parsed by a child parser whose owner is the class, which routes
            // identifiers to ParseClassMemberStatement.
            new CodeParser(this.reader, this.root, cls.Body, cls.Body.Statements, cls).ParseClassBlock();
            ReadAndCheckToken(CodeTokenType.BlockEnd);
        }

		/// <summary>
		/// export may already be consumed by the caller. Otherwise the first token is read here:
		/// export must then be followed by class, and any other token is consumed as the class
		/// keyword.
		/// </summary>
		private CodeClassStatement ParseClassStatement(bool exportAlreadyRead = false)
		{
            CodeClassStatement cc = new CodeClassStatement(this.root, this.body);

            if (exportAlreadyRead)
            {
                cc.Export = true;
                ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "class"));
            }
            else if (this.reader.ReadToken(false).Value == "export")
            {
                cc.Export = true;
                ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "class"));
            }

            // Only an exported class statement may omit its name.
            ParseClassExpression(cc.Expression, cc.Export);

            return cc;
        }

        private CodeClassStaticBlockStatement ParseClassStaticBlockStatement()
        {
            // The block body gets a child parser whose owner is the static block node, while the
            // enclosing body is kept.
            CodeClassStaticBlockStatement block = new CodeClassStaticBlockStatement( body);

            ReadAndCheckToken(CodeTokenType.BlockStart);
            new CodeParser(this.reader, this.root, this.body, block.Block.Statements, block).ParseBlock();
            ReadAndCheckToken(CodeTokenType.BlockEnd);

            return block;
        }

        /// <summary>
        /// "accessor name" or "static accessor name", with an optional initializer; it must end at
        /// ";", "}" or ",".
        /// </summary>
        private CodeStatement ParseClassAutoAccessorStatement(CodeFunctionExpression func)
        {
            // The mode left by a preceding static picks the kind, so static accessor x = 1 gives
            // kind "static accessor".
            string varType = func.FunctionMode == FunctionMode.ClassStatic ? "static accessor" : "accessor";

            var vd = new CodeVariableDeclarationExpression();
            vd.AllowLiteralName = true;
            vd.VariableName = ParseClassElementName();

            // Peeked with the value-before flag, since the name has just been read.
            CodeToken next = SkipBlanksAndPeek(true);
            if (next.Type == CodeTokenType.Operator && next.Value == "=")
            {
                this.reader.ReadToken(true);
                vd.InitExpression = ParseFullExpression(true, false);
            }
            else if (next.Type != CodeTokenType.Semicolon && next.Type != CodeTokenType.BlockEnd && next.Type != CodeTokenType.Comma)
            {
                throw new Exception("failed to parse auto-accessor " + vd.VariableName);
            }

            var vs = new CodeVariableDeclarationStatement(varType);
            vs.Variables.Add(vd);
            return vs;
        }

        /// <summary>
        /// Recursive search for a super identifier anywhere under the node. A null node gives
        /// false.
        /// </summary>
        private static bool BodyReferencesSuper(CodeObject obj)
        {
            if (obj == null)
            {
                return false;
            }
            var idt = obj as CodeIdentityExpression;
            if (idt != null && idt.Name == "super")
            {
                return true;
            }
            int n = obj.ChildCount;
            // Depth-first over every child, stopping at the first match; the search also descends
            // into nested function nodes.
            for (int i = 0; i < n; i++)
            {
                CodeObject child = obj.GetChild(i);
                if (child != null && BodyReferencesSuper(child))
                {
                    return true;
                }
            }
            return false;
        }

        // Builds a fresh copy of a member name node, so that the method shorthand keeps
        // its own node instead of sharing the one of the object item key.
        private CodeExpression CloneMemberName(CodeExpression name)
        {
            var idt = name as CodeIdentityExpression;
            if (idt != null)
            {
                return new CodeIdentityExpression(idt.Name);
            }
            if (name is CodeBracketArrayExpression)
            {
                // Computed keys are re-parsed from their printed text to get a separate tree.
                var reparser = new CodeParser(new CodeReader(name.ToString()), this.root, this.body, this.statements, this.owner);
                return reparser.ParseFullExpression(true, false);
            }
            var sname = name as CodeStringExpression;
            if (sname != null)
            {
                // A string key that is a valid identifier becomes an identifier; others become a
                // computed string key, for example "a-b" gives ["a-b"].
                if (sname.Value != null && System.Text.RegularExpressions.Regex.IsMatch(sname.Value, @"^[A-Za-z_$][A-Za-z0-9_$]*$"))
                {
                    return new CodeIdentityExpression(sname.Value);
                }
                return new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { new CodeStringExpression(sname.Value) }));
            }
            var nn = name as CodeNumberExpression;
            if (nn != null)
            {
                return new CodeNumberExpression(nn.Value);
            }
            // Any other key type gives null, and the caller then leaves the shorthand unmarked.
            return null;
        }

        /// <summary>
        /// Parses one class member. Leading modifiers (async on the same line, export, static,
        /// get/set, "*") are collected first, then the name, then either a method body or a field.
        /// </summary>
        private CodeStatement ParseClassMemberStatement()
        {
            // One function node gathers modifiers as they are read; it ends up either as a method
            // or as the source of the name of a field declaration.
            var func = new CodeFunctionExpression(root, body);
            bool bFunc = false;
            // Reader position just after the member name token. It is later compared by line with
            // the position after the next peek, to tell a field written alone on its line.
            int nameasignpos = -1;
            ReaderPosition m;
            CodeToken ct;

            //static* arrayOfArraysIterator() {yield this.someArrayProperty;}

            //A static initialization block is specified by writing the keyword static immediately followed by a block statement.

            while (true)
            {
                SkipBlanks();

                // m marks the start of the current token, so a "(" with no name can be re-read as
                // a parameter list.
                m = reader.SavePosition();

                ct = SkipBlanksAndRead(false);

                nameasignpos = reader.Position;

                // A "*" before the name marks a generator, as in *items() {}.
                if (ct.Value == "*")
                {
                    func.IsGenerater = true;
                    ct = SkipBlanksAndRead(false);

                    nameasignpos = reader.Position;
                }


                if (!bFunc && ct.Type == CodeTokenType.Keyword)
                {
                    var ctNext = SkipBlanksAndPeek(false);
                    // A modifier word counts as a modifier only when a name, "[" or "*" follows
                    // it; otherwise it is the member's own name, as in get() {} or static = 1.
                    bool bcanbemembername = IsClassElementNameStart(ctNext) || ctNext.Value == "*";

                    // async is a modifier only if a name follows on the same line; otherwise it is
                    // the member name itself.
                    if (ct.Value == "async" && bcanbemembername && reader.GetLineNumber(0, reader.Position) == reader.GetLineNumber(0, nameasignpos))
                    {
                        func.Async = true;
                        continue;
                    }

                    // export is recorded on the function and reading goes on to the next word.
                    if (ct.Value == "export")
                    {
                        func.Export = true;
                        continue;
                    }

                    if (ct.Value == "static")
                    {
                        //var o = {static:function(){}}
                        //  o = { static() { }}
                        if (bcanbemembername || ctNext.Type == CodeTokenType.BlockStart)
                        {
                            CodeToken tnext = SkipBlanksAndPeek(false);
                            if (tnext.Type == CodeTokenType.BlockStart)
                            {
                                return ParseClassStaticBlockStatement();
                            }
                            func.FunctionMode = FunctionMode.ClassStatic;
                            continue;
                        }
                    }

                    // get or set before a name sets the accessor kind, static or instance
                    // depending on whether static came first.
                    if ((ct.Value == "get" || ct.Value == "set") && IsClassElementNameStart(ctNext))
                    {
                        if (func.FunctionMode == FunctionMode.ClassStatic)
                        {
                            func.FunctionMode = FunctionMode.ClassStaticGetSet;
                        }
                        else
                        {
                            func.FunctionMode = FunctionMode.ClassInstanceGetSet;
                        }
                        func.PropertyMode = ct.Value;
                        continue;
                    }

                }
                // The loop ends at the first token that is not a modifier; ct then holds the name
                // or the function keyword.
                break;
            }

            // A keyword in name position becomes the name, except function, which leaves the name
            // to be read after it.
            if (ct.Type == CodeTokenType.Keyword)
            {
                if (ct.Value == "function")
                {
                    bFunc = true;
                }
                else
                {
                    func.FuncName = new CodeIdentityExpression(ct.Value);
                    if (func.FunctionMode == FunctionMode.None)
                    {
                        func.FunctionMode = FunctionMode.ClassInstance;
                    }
                }

                CodeToken nameortoken = SkipBlanksAndPeek(false);


                // A "*" after the keyword is kept as SpecalChar and skipped.
                if (nameortoken.Value == "*")
                {
                    func.SpecalChar = '*';
                    reader.ReadToken(false);
                    nameortoken = SkipBlanksAndPeek(false);
                }

                while (true)
                {
                    // A name is still missing here only after the function keyword, and this reads
                    // the token that follows it.
                    if (nameortoken.Type != CodeTokenType.QuoteStart && func.FuncName == null)
                    {
                        CodeExpression nameexp = null;
                        CodeIdentityExpression tidt = null;

                        if (nameortoken.Type == CodeTokenType.Identity)
                        {
                            reader.ReadToken(false);
                            tidt = new CodeIdentityExpression(nameortoken.Value);

                            nameexp = tidt;

                        }
                        else if (nameortoken.Type == CodeTokenType.Keyword)
                        {
                            reader.ReadToken(false);
                            tidt = new CodeIdentityExpression(nameortoken.Value);
                            nameexp = tidt;
                        }
                        else if (nameortoken.Type == CodeTokenType.String)
                        {
                            reader.ReadToken(false);
                            nameexp = new CodeStringExpression(nameortoken.Value, nameortoken.Quote);
                        }
                        else if (nameortoken.Type == CodeTokenType.Number)
                        {
                            reader.ReadToken(false);
                            nameexp = new CodeNumberExpression(nameortoken.Value);
                        }
                        else if (nameortoken.Type == CodeTokenType.BracketStart)
                        {
                            this.reader.ReadToken(false);
                            func.FuncName = ParseFullExpression(true, false);

                            // var o = {   [funcname](){}   }
                            func.FuncName = new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { func.FuncName}));

                            this.ReadAndCheckToken(CodeTokenType.BracketEnd);
                        }
                        else
                        {
                            throw new Exception("Not support token " + nameortoken.ToString());
                        }
                        if (func.FuncName == null && nameexp != null)
                        {
                            if (tidt != null && !bFunc && (tidt.Name == "get" || tidt.Name == "set"))
                            {
                                if (func.PropertyMode != null)
                                {
                                    throw new Exception("function already defined as " + func.PropertyMode);
                                }
                                func.PropertyMode = tidt.Name;
                                continue;
                            }

                            func.FuncName = nameexp;
                        }
                    }
                    break;
                }
            }
            else
            {
                // accessor is a contextual word: followed by a name it starts an auto-accessor
                // field; otherwise it is an ordinary member name, as in accessor() {}.
                if (ct.Type == CodeTokenType.Identity && ct.Value == "accessor")
                {
                    CodeToken accessorNext = SkipBlanksAndPeek(false);
                    if (IsClassElementNameStart(accessorNext))
                    {
                        return ParseClassAutoAccessorStatement(func);
                    }
                }

                if (ct.Type == CodeTokenType.Identity)
                {
                    // An identifier followed by "=>" becomes a one-parameter arrow instead of a
                    // member name.
                    if (SkipBlanksAndPeek(false).Type == CodeTokenType.LambdaArrow)
                    {
                        func.LambdaMode = true;
                        func.FuncArgs.Add(new CodeIdentityExpression(ct.Value));
                    }
                    else
                    {
                        // An identifier name makes an instance member unless static or get/set
                        // already set the mode.
                        if (func.FunctionMode != FunctionMode.ClassStatic &&
                          func.FunctionMode != FunctionMode.ClassStaticGetSet &&
                          func.FunctionMode != FunctionMode.ClassInstanceGetSet)
                        {
                            func.FunctionMode = FunctionMode.ClassInstance;
                        }

                        func.FuncName = new CodeIdentityExpression(ct.Value);
                    }
                }
                else if (ct.Type == CodeTokenType.String)
                {
                    if (func.FunctionMode != FunctionMode.ClassStatic &&
                          func.FunctionMode != FunctionMode.ClassStaticGetSet &&
                          func.FunctionMode != FunctionMode.ClassInstanceGetSet)
                    {
                        func.FunctionMode = FunctionMode.ClassInstance;
                    }
                    func.FuncName = new CodeStringExpression(ct.Value, ct.Quote);
                }
                else if (ct.Type == CodeTokenType.Number)
                {
                    if (func.FunctionMode != FunctionMode.ClassStatic &&
                          func.FunctionMode != FunctionMode.ClassStaticGetSet &&
                          func.FunctionMode != FunctionMode.ClassInstanceGetSet)
                    {
                        func.FunctionMode = FunctionMode.ClassInstance;
                    }
                    func.FuncName = new CodeNumberExpression(ct.Value);
                }
                else if (ct.Type == CodeTokenType.QuoteStart)
                {
                    // "(" with no name is treated as an arrow or method start; the position is
                    // rewound so the parameter list is read again.
                    func.LambdaMode = true;
                    reader.LoadPosition(m);
                }
                else if (ct.Type == CodeTokenType.BracketStart)
                {
                    if (func.FuncName != null)
                    {
                        throw new Exception("function name with [ : " + func.FuncName);
                    }

                    // The "[" is already read, so the computed name expression starts here.
                    func.FuncName = ParseFullExpression(true, false);

                    // var o = {   [funcname](){}   }
                    func.FuncName = new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { func.FuncName}));

                    ReadAndCheckToken(CodeTokenType.BracketEnd);


                    if (func.FunctionMode != FunctionMode.ClassStatic &&
                          func.FunctionMode != FunctionMode.ClassStaticGetSet &&
                          func.FunctionMode != FunctionMode.ClassInstanceGetSet)
                    {
                        func.FunctionMode = FunctionMode.ClassInstance;
                    }
                }
                else
                {
                    throw new Exception("Not support token for function : " + ct.ToString());
                }
            }

            if (func.IsClassFunc() && (func.FuncName == null && func.PropertyMode == null))
            {
                throw new Exception("class method require a name ");
            }

            // After the name, "(" starts a method; any other token makes the member a field.
            CodeToken ct1 = SkipBlanksAndPeek(true);
            if( ct1.Type == CodeTokenType.QuoteStart )
            {
                ParseFunctionForQuoteStart(func);
            }
            else
            {
                // class attribute initialization

                if (nameasignpos >= 0 && func.FuncName != null && func.PropertyMode == null && reader.GetLineNumber(0, nameasignpos) >= 0
                    && reader.GetLineNumber(0, reader.Position) > reader.GetLineNumber(0, nameasignpos))
                {
                    string attype = func.FunctionMode == FunctionMode.ClassStatic ? "static" : "";
                    var cad = new CodeVariableDeclarationExpression();
                    cad.AllowLiteralName = true;
                    cad.VariableName = func.FuncName;

                    return new CodeVariableDeclarationStatement(attype) { Variables = { cad } };
                }

                // A name followed by ",", ";", "}" or "=" is a field. Static fields carry the
                // "static" declaration kind.
                if (ct1.Type == CodeTokenType.Comma || ct1.Type == CodeTokenType.Semicolon ||
                    ct1.Type == CodeTokenType.BlockEnd || (ct1.Type == CodeTokenType.Operator && ct1.Value == "="))
                {
                    string attype = "";
                    if (func.FunctionMode == FunctionMode.ClassStatic)
                    {
                        attype = "static";
                    }

                    if (func.FuncName == null)
                    {
                        throw new Exception("class field requries name");
                    }
                    var vd = new CodeVariableDeclarationExpression();
                    vd.AllowLiteralName = true;
                    vd.VariableName = func.FuncName;

                    var vs = new CodeVariableDeclarationStatement(attype);
                    vs.Variables.Add(vd);

                    // The "=" was only peeked; it is read here and the initializer parsed without
                    // commas, so in a = 1, b = 2 the comma is left behind and skipped as a stray
                    // comma before member b.
                    if (ct1.Value == "=")
                    {
                        reader.ReadToken(true);
                        vd.InitExpression = ParseFullExpression(true, false);
                    }
                    return vs;
                }

                throw new Exception("failed to parse function " + func);
            }
		
            // CreateStatement turns the finished method node into a statement.
            return func.CreateStatement();

        }

        /// <summary>
        /// function object.name() {  }
        /// function *object.name() {}
        /// function Obj() {}
        /// (function *(){})()
        /// (function (){})()
        /// function *[Symbol.iterator] () {}
        /// function *Symbol.iterator  () {}
        /// function *0 (  ) {
        /// function * 0 (  ) {
        /// function * "0" (  ) {
        /// </summary>
        private CodeFunctionExpression ParseFunctionExpression(bool clsOrObjBlock)
        {
            // Reads an optional run of modifiers, then either the function keyword with an
            // optional name, a bare member name, a one-parameter arrow or "(" for an arrow, and
            // finally the parameters and body.
            var func = new CodeFunctionExpression(root, body);

            bool bFunc = false;
            ReaderPosition m;
            CodeToken ct;

            while (true)
            {
                SkipBlanks();

                m = reader.SavePosition();

                ct = SkipBlanksAndRead(false);
               
                // The "*" entry from ParseLazyExpressionCore lands here, and so does async *gen();
                // both mark a generator.
                if (ct.Value == "*")
                {
                    func.IsGenerater = true;
                    ct = SkipBlanksAndRead(false);
                }


                if (!bFunc && ct.Type == CodeTokenType.Keyword)
                {
                    if (ct.Value == "async")
                    {
                        // Inside a class or object, async/static followed by "(", ";", "}" or "="
                        // is the member name, not a modifier.
                        if (clsOrObjBlock == false || IsModifierTheMemberName() == false)
                        {
                            func.Async = true;
                            continue;
                        }
                    }

                    if (ct.Value == "export")
                    {
                        func.Export = true;
                        continue;
                    }

                    if (ct.Value == "static")
                    {
                        //function a(){}
                        //var o = {static:function(){}}
                        if (clsOrObjBlock == false || IsModifierTheMemberName() == false)
                        {
                            func.FunctionMode = FunctionMode.ClassStatic;
                            continue;
                        }
                    }
                }
                break;
            }

            if (ct.Type == CodeTokenType.Keyword)
            {
                if (ct.Value == "get" || ct.Value == "set")
                {
                    if (func.FunctionMode == FunctionMode.ClassStatic)
                    {
                        func.FunctionMode = FunctionMode.ClassStaticGetSet;
                    }
                    else
                    {
                        func.FunctionMode = FunctionMode.ClassInstanceGetSet;
                    }
                    func.PropertyMode = ct.Value;
                }

                // After function the name is optional, so function () {} and function f() {} both
                // continue below.
                if (ct.Value == "function")
                {
                    bFunc = true;
                    // function a(){}  or function (){}}
                    // function identity is optional for expression
                }
                else if (clsOrObjBlock)
                {
                    func.FuncName = new CodeIdentityExpression(ct.Value);
                    if (func.FunctionMode == FunctionMode.None)
                    {
                            func.FunctionMode = FunctionMode.ClassInstance;

                    }
                }
                else
                {

                    // A bare keyword name after a function expression is accepted only after
                    // async, "*" or get/set.
                    if (func.Async || func.IsGenerater || func.PropertyMode != null)
                    {
                        func.FuncName = new CodeIdentityExpression(ct.Value);
                        if (func.FunctionMode == FunctionMode.None)
                        {
                            func.FunctionMode = FunctionMode.ClassInstance;
                        }
                    }
                    else
                    {
                        throw new Exception("invalid keyword for function : " + ct.Value);
                    }

                }

                // The token after the keyword is peeked for a "*" and then for a name.
                CodeToken nameortoken = SkipBlanksAndPeek(false);

                if (nameortoken.Value == "*")
                {
                    func.SpecalChar = '*';
                    reader.ReadToken(false);
                    nameortoken = SkipBlanksAndPeek(false);
                }

                while (true)
                {

                    // The name is read only when the next token is not "(" and, inside a class or
                    // object with a name already set, not "=", ";" or "}".
                    if (nameortoken.Type != CodeTokenType.QuoteStart &&
                        !(
                        clsOrObjBlock && func.FuncName != null &&
                        (
                        nameortoken.Value == "=" ||
                        nameortoken.Type == CodeTokenType.Semicolon ||
                        nameortoken.Type == CodeTokenType.BlockEnd
                        )
                        )
                        )
                    {
                        CodeExpression nameexp = null;
                        CodeIdentityExpression tidt = null;

                        if (nameortoken.Type == CodeTokenType.Identity)
                        {
                            reader.ReadToken(false);
                            tidt = new CodeIdentityExpression(nameortoken.Value);

                            nameexp = tidt;

                        }
                        else if (nameortoken.Type == CodeTokenType.Keyword)
                        {
                            reader.ReadToken(false);
                            tidt = new CodeIdentityExpression(nameortoken.Value);
                            nameexp = tidt;
                        }
                        else if (nameortoken.Type == CodeTokenType.String)
                        {
                            reader.ReadToken(false);
                            nameexp = new CodeStringExpression(nameortoken.Value, nameortoken.Quote);
                        }
                        else if (nameortoken.Type == CodeTokenType.Number)
                        {
                            reader.ReadToken(false);
                            nameexp = new CodeNumberExpression(nameortoken.Value);
                        }
                        else if (nameortoken.Type == CodeTokenType.BracketStart)
                        {
                            this.reader.ReadToken(false);
                            func.FuncName = ParseFullExpression(true, false);

                            // var o = {   [funcname](){}   }
                            func.FuncName = new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { func.FuncName}));

                            this.ReadAndCheckToken(CodeTokenType.BracketEnd);
                        }
                        else
                        {
                            throw new Exception("Not support token " + nameortoken.ToString());
                        }
                        if (func.FuncName == null && nameexp != null)
                        {
                            // "get"/"set" read as the name becomes the property mode, and the loop
                            // reads the real name next. A second get/set is rejected.
                            if (tidt != null && bFunc == false && (tidt.Name == "get" || tidt.Name == "set"))
                            {
                                if (func.PropertyMode != null)
                                {
                                    throw new Exception("function already defined as " + func.PropertyMode);
                                }
                                func.PropertyMode = tidt.Name;
                                continue;
                            }

                            func.FuncName = nameexp;
                        }
                    }
                    break;
                }
            }
            else if (ct.Type == CodeTokenType.Identity)
            {
                // A single identifier followed by "=>" is an arrow with one parameter; the arrow
                // token is consumed and the body parsed at once, as in async x => x + 1.
                if (SkipBlanksAndPeek(false).Type == CodeTokenType.LambdaArrow)
                {
                    func.LambdaMode = true;
                    func.FuncArgs.Add(new CodeIdentityExpression(ct.Value));
                    SkipBlanksAndRead(false);
                    ParseLambdaFunction(func);
                    return func;
                }
                else
                {

                    // Otherwise the identifier is the name of a method, as in async foo() {}.
                    if (func.FunctionMode != FunctionMode.ClassStatic)
                    {
                        func.FunctionMode = FunctionMode.ClassInstance;
                    }

                    func.FuncName = new CodeIdentityExpression(ct.Value);
                }
            }
            else if (ct.Type == CodeTokenType.String)
            {
                if (func.FunctionMode != FunctionMode.ClassStatic)
                {
                    func.FunctionMode = FunctionMode.ClassInstance;
                }
                func.FuncName = new CodeStringExpression(ct.Value, ct.Quote);
            }
            else if (ct.Type == CodeTokenType.Number)
            {
                if (func.FunctionMode != FunctionMode.ClassStatic)
                {
                    func.FunctionMode = FunctionMode.ClassInstance;
                }
                func.FuncName = new CodeNumberExpression(ct.Value);
            }
            else if (ct.Type == CodeTokenType.QuoteStart)
            {
                // A "(" right after the modifiers starts arrow parameters; the reader returns to
                // before it so ParseFunctionForQuoteStart reads the list, as in async (a, b) => a.
                func.LambdaMode = true;
                reader.LoadPosition(m);
            }
            else if (ct.Type == CodeTokenType.BracketStart)
            {
                if (func.FuncName != null)
                {
                    throw new Exception("function name with [ : " + func.FuncName);
                }

                func.FuncName = ParseFullExpression(true, false);

                // var o = {   [funcname](){}   }
                func.FuncName = new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { func.FuncName}));
                
                ReadAndCheckToken(CodeTokenType.BracketEnd);


                if (func.FunctionMode != FunctionMode.ClassStatic &&
                  func.FunctionMode != FunctionMode.ClassStaticGetSet &&
                  func.FunctionMode != FunctionMode.ClassInstanceGetSet)
                {
                    func.FunctionMode = FunctionMode.ClassInstance;
                }
            }
            else
            {
                throw new Exception("Not support token for function : " + ct.ToString());
            }

            if (func.IsClassFunc() && (func.FuncName == null && func.PropertyMode == null))
            {
                throw new Exception("class method require a name ");
            }

            // Peeked with the value-before flag, since a name or keyword has just been read; any
            // token other than "(" here ends in an exception.
            CodeToken ct1 = SkipBlanksAndPeek(true);
            if (ct1.Type == CodeTokenType.QuoteStart)
            {
                ParseFunctionForQuoteStart(func);
            }
            else
            {
                // class attribute initialization

                if (clsOrObjBlock && ct1.Type == CodeTokenType.Operator && ct1.Value == "=")
                {
                    if (func.FunctionMode != FunctionMode.ClassStatic)
                    {
                        throw new Exception("failed to parse non static member " + func);
                    }
                    this.reader.ReadToken(true);

                    var ide = func.FuncName as CodeIdentityExpression;
                    if (ide == null)
                    {
                        throw new Exception("static member requries name");
                    }
                    var vd = new CodeVariableDeclarationExpression(ide.Name);
                    var vs = new CodeVariableDeclarationStatement("static");
                    vs.Variables.Add(vd);
                    vd.InitExpression = ParseFullExpression(true, false);
                }
                throw new Exception("failed to parse function " + func);
            }
            return func;
        }

        /// <summary>
        /// Reads "(params)" and then either "=&gt; body" or a braced body. A leading ":" marks a
        /// colon member and forces arrow form.
        /// </summary>
        private void ParseFunctionForQuoteStart(CodeFunctionExpression func)
        {
            // Support:
            // console.log(    (function(a, b){return a + b;}(1,2) ));

            CodeToken ct1 = SkipBlanksAndPeek(false);
            if (ct1.Type == CodeTokenType.Colon)
            {
                func.LambdaMode = true;
                func.IsColonMember = true;
                ReadAndCheckToken(CodeTokenType.Colon);
                ct1 = SkipBlanksAndPeek(false);
            }

            // In arrow mode the "(" is not required, so after a colon member the "=>" may follow
            // directly.
            if (ct1.Type == CodeTokenType.QuoteStart)
            {
                ReadAndCheckToken(CodeTokenType.QuoteStart);
                // Parameters use the general comma list, so defaults, rest and destructuring come
                // through as ordinary expressions such as a = 1 or ...rest.
                func.FuncArgs = ParseCommaSplitedCollection();
                this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
            }
            else if (!func.LambdaMode)
            {
                throw new Exception("require QuoteStart but get " + ct1.ToString() + " , " + func);
            }

            if (func.LambdaMode)
            {
                ReadAndCheckToken(CodeTokenType.LambdaArrow);
                ParseLambdaFunction(func);
            }
            else
            {
                ReadAndCheckToken(CodeTokenType.BlockStart);
                // A normal body gets a child parser that uses the function as owner and body, so
                // its leading strings form a directive prologue.
                new CodeParser(this.reader, this.root, func.Body, func.Body.Statements, func).ParseBlock();
                ReadAndCheckToken(CodeTokenType.BlockEnd);
            }
        }
        /// <summary>
        /// Array literal; holes become CodeEmptyItemExpression items through
        /// ParseCommaSplitedCollection.
        /// </summary>
        private CodeExpression ParseBracketArrayExpression()
		{
			this.ReadAndCheckToken(CodeTokenType.BracketStart);
			var arrexp = new CodeBracketArrayExpression( this.ParseCommaSplitedCollection());
			this.ReadAndCheckToken(CodeTokenType.BracketEnd);
            return arrexp;
		}


		/// <summary>
		/// Object literal. A comma skip rule keeps each value from swallowing the next property. It
		/// is popped in finally, even when parsing throws.
		/// </summary>
		private CodeExpression ParseBlockObjectExpression()
		{
			this.ReadAndCheckToken(CodeTokenType.BlockStart);
			var objexp = new CodeBlockObjectExpression();

            PushSkipExceptionToken(new CodeToken(CodeTokenType.Comma), true);
            try
            {
                do
                {
                    CodeExpression propertyname = null;
                    CodeToken ct = SkipBlanksAndPeek(false);
                    if (ct.Type == CodeTokenType.Keyword)
                    {
                        if (ct.Value == "async")
                        {
                            CodeToken nextCt = reader.PeekNextToken(true);
                            // "async *" or "async [" starts an async method; otherwise async may
                            // be a plain key.
                            if (nextCt.Value == "*" || nextCt.Type == CodeTokenType.BracketStart)
                            {
                                propertyname = ParseFunctionExpression(false);
                            }
                            else
                            {
                                // For async name() {} the lazy parse returns the whole method
                                // node, which then stands as the item with no value; async alone
                                // stays a plain key as in { async: 1 }.
                                propertyname = ParseLazyExpression(false);
                            }
                        }
                        else
                        {
                            reader.ReadToken(false);
                            // Any other keyword is a plain key, as in { default: 1 } or { if: 2 }.
                            propertyname = new CodeIdentityExpression(ct.Value);
                        }
                    }
                    else if (ct.Type == CodeTokenType.Operator && ct.Value == "...")
                    {
                        reader.ReadToken(false);
                        // The spread operand allows commas, but the comma skip rule still stops it
                        // at the next property.
                        propertyname = new CodeUnaryOperatorExpression("...", true, ParseFullExpression(true, true));
                    }
                    else
                    {
                        propertyname = ParseLazyExpression(false); // v = {0:1};
                    }

                    if (propertyname != null)
                    {
                        var pi = new CodeBlockObjectItemExpression();

                        if (propertyname is CodeUnaryOperatorExpression)
                        {
                            // A spread item keeps the whole spread as its left side and has no
                            // right side.
                            pi.LeftExpression = propertyname;
                        }
                        else
                        {
                            string getset = null;
                            if (propertyname is CodeIdentityExpression)
                            {
                                string idn = ((CodeIdentityExpression)propertyname).Name;
                                if (idn == "get" || idn == "set")
                                {
                                    CodeToken nextPeek = SkipBlanksAndPeek(false);
                                    CodeTokenType tt = nextPeek.Type;
                                    // "get"/"set" is an accessor only when a property name
                                    // follows; { get: 1 } and { get() {} } keep get as the key.
                                    if (tt == CodeTokenType.Identity || tt == CodeTokenType.Keyword ||
                                        tt == CodeTokenType.String || tt == CodeTokenType.Number ||
                                        tt == CodeTokenType.BracketStart)
                                    {
                                        getset = idn;
                                    }
                                }
                            }

                            if (getset != null)
                            {
                                CodeExpression tname;
                                // var o = {get hasOwnProperty() {return this.hasOwnProperty;}}
                                CodeToken tnameToken = SkipBlanksAndRead(false);
                                if (tnameToken.Type == CodeTokenType.String)
                                {
                                    tname = new CodeStringExpression(tnameToken.Value, tnameToken.Quote);
                                }
                                else if (tnameToken.Type == CodeTokenType.Number)
                                {
                                    tname = new CodeNumberExpression(tnameToken.Value);
                                }
                                else if (tnameToken.Type == CodeTokenType.BracketStart)
                                {
                                    tname = ParseFullExpression(true, false);
                                    tname = new CodeBracketArrayExpression(new CodeExpressionCollection(new CodeExpression[] { tname }));
                                    ReadAndCheckToken(CodeTokenType.BracketEnd);
                                }
                                else
                                {
                                    // Identifiers and keywords after get or set become identifier
                                    // names.
                                    tname = new CodeIdentityExpression(tnameToken.Value);
                                }

                                if (SkipBlanksAndPeek(true).Type != CodeTokenType.QuoteStart)
                                {
                                    throw new Exception("Require QuoteStart for get " + tname);
                                }
                                var fe2 = new CodeFunctionExpression(root, body);
                                ParseFunctionForQuoteStart(fe2);
                                // The accessor is parsed like a method body and then marked as an
                                // object getter or setter.
                                fe2.FunctionMode = FunctionMode.ObjectGetSet;
                                fe2.PropertyMode = getset;

                                pi.PropertyMode = getset;
                                pi.LeftExpression = tname;
                                pi.RightExpression = fe2;
                            }
                            else
                            {
                                pi.LeftExpression = propertyname;

                                // What follows the key decides the item form: ":" gives key and
                                // value, "(" a method, "as" a rename, "=" a default, and anything
                                // else a shorthand property such as { a }.
                                CodeToken ctc = SkipBlanksAndPeek(true);
                                switch (ctc.Type)
                                {
                                case CodeTokenType.Colon:
                                    {
                                        reader.ReadToken(true);
                                        // Values are parsed without commas; the comma rule and the
                                        // loop below take the next property.
                                        pi.RightExpression = ParseFullExpression(true, false);
                                        break;
                                    }
                                case CodeTokenType.QuoteStart:
                                    {
                                        var fe = new CodeFunctionExpression(this.root, this.body);

                                        ParseFunctionForQuoteStart(fe);

                                        pi.RightExpression = fe;

                                        // Shorthand methods that use super, or are named
                                        // __proto__, get a copied name and method mode. Shorthand
                                        // matters for these: super needs a home object, and a
                                        // __proto__ method must not set the prototype.
                                        if (BodyReferencesSuper(fe.Body) ||
                                            (pi.LeftExpression is CodeIdentityExpression &&
                                             ((CodeIdentityExpression)pi.LeftExpression).Name == "__proto__") ||
                                            (pi.LeftExpression is CodeStringExpression &&
                                             ((CodeStringExpression)pi.LeftExpression).Value == "__proto__"))
                                        {
                                            CodeExpression key = CloneMemberName(pi.LeftExpression);
                                            if (key != null)
                                            {
                                                fe.FuncName = key;
                                                fe.FunctionMode = FunctionMode.ClassInstance;
                                                pi.MethodShorthand = true;
                                            }
                                        }
                                        break;
                                    }
                                default:
                                {
                                    // "as" renames the item; the original key moves to the right
                                    // side.
                                    if (ctc.Value == "as")
                                    {
                                        reader.ReadToken(false);
                                        CodeToken rightToken = reader.ReadToken(false);
                                        pi.RightExpression = pi.LeftExpression;
                                        pi.LeftExpression = new CodeIdentityExpression(rightToken.Value);
                                    }
                                    else if (ctc.Type == CodeTokenType.Operator && ctc.Value == "=")
                                    {
                                        reader.ReadToken(true);
                                        CodeExpression pi2 = ParseFullExpression(true, false);
                                        // { a = 1 } keeps a = 1 as the left side, the form a
                                        // destructuring pattern with a default uses.
                                        pi.LeftExpression = new CodeBinaryOperatorExpression(propertyname, "=", pi2);
                                    }

                                    break;
                                }
                                }


                            }
                        }
                        
                        objexp.Arguments.Add(pi);
                        // A property without a trailing comma ends the literal; the loop also ends
                        // at "}" after a trailing comma.
                        if (SkipBlanksAndPeek(true).Type != CodeTokenType.Comma)
                        {
                            break;
                        }
                        this.reader.ReadToken(true);
                    }
                    else
                    {
                        // A token that cannot start a key ends the loop, and ReadAndCheckToken
                        // below then requires "}".
                        break;
                    }
                }
                while (SkipBlanksAndPeek(false).Type != CodeTokenType.BlockEnd);
            }
            finally
            {
                PopSkipExceptionToken();
            }
            this.ReadAndCheckToken(CodeTokenType.BlockEnd);
			return objexp;
		}


		/// <summary>
		/// After "(", a comma list of bare identifiers closed by ")" and followed by "=&gt;"
		/// becomes arrow parameters. Any other shape rewinds to just after "(" and parses a
		/// parenthesised expression.
		/// </summary>
		private CodeExpression ParseForQuoteStart()
		{
			ReadAndCheckToken(CodeTokenType.QuoteStart);
            List<string> ids = null;
            // rp is just after "(", the point from which both the arrow check and the fallback
            // parse resume.
            ReaderPosition rp = reader.SavePosition();

            if (SkipBlanksAndPeek(false).Type == CodeTokenType.Identity)
            {
                ids = new List<string>();
                bool closed = false;
                do
                {
                    ids.Add(reader.ReadToken(false).Value);
                    CodeToken cttemp = reader.PeekToken(true);
                    if (cttemp.Type == CodeTokenType.QuoteEnd)
                    {
                        closed = true;
                        break;
                    }
                    if (cttemp.Type != CodeTokenType.Comma)
                    {
                        break;
                    }
                    reader.ReadToken(false);

                } while(SkipBlanksAndPeek(false).Type == CodeTokenType.Identity);
                // An identifier list that does not end in ")" rewinds, so (a + b) is re-read as an
                // expression.
                if (!closed)
                {
                    reader.LoadPosition(rp);
                }
            }
            
            // () => 1 reaches here with no identifiers and gives an arrow without parameters.
            if( SkipBlanksAndPeek(false).Type == CodeTokenType.QuoteEnd)
            {
                ReadAndCheckToken(CodeTokenType.QuoteEnd);
                if (SkipBlanksAndPeek(true).Type == CodeTokenType.LambdaArrow)
                {
                    reader.ReadToken(false);
                    var lambdafunc = new CodeFunctionExpression(root, body);

                    if (ids != null)
                    {
                        foreach (string id in ids)
                        {
                            lambdafunc.FuncArgs.Add(new CodeIdentityExpression(id));
                        }
                    }

                    ParseLambdaFunction( lambdafunc);
                    return lambdafunc;
                }
            }

            // A closed list not followed by "=>", such as (a) alone, is re-read from rp as an
            // expression; so are parameters with defaults, as in (a = 1, b) =>, whose arrow
            // ContinueExpressionCore then builds.
            reader.LoadPosition(rp);

            // The contents may include commas, so (a, b) becomes one comma expression in
            // parentheses.
            var fq = new CodeQuoteExpression(ParseFullExpression(true, true));
            ReadAndCheckToken(CodeTokenType.QuoteEnd);
            return fq;
        }


        /// <summary>
        /// Called at the "?" of a full-level expression. The branches are full expressions without
        /// commas, and the false branch extends as far as it can, so a ? b : c ? d : e nests to the
        /// right.
        /// </summary>
        private CodeExpression ParseQuestionExpression(CodeExpression leftexp)
        {

            ReadAndCheckToken( CodeTokenType.Question );
            if( SkipBlanksAndPeek(true).Type == CodeTokenType.Dot ) {
                // "?." becomes a postfix "?" node that the continuation then extends with the
                // access after the dot.
                var qe = new CodeUnaryOperatorExpression("?" , false , leftexp);
                return ContinueExpression(qe, false);
            }
            // The true branch stops at ":" because a colon ends every continuation.
            var qc = new CodeQuestionExpression() { QuestionExpression = leftexp , TrueExpression = ParseFullExpression( true , false ) };
            this.ReadAndCheckToken(CodeTokenType.Colon);

            qc.FalseExpression = ParseFullExpression(true, false);
            return qc;

        }

        private CodeStatement ParseLabelStatement()
        {
            // Reads the label name, then the colon with value-before set, so a regex after the
            // label lexes correctly.
            string label = this.reader.ReadToken(false).Value;
            this.reader.ReadToken(true);
            CodeStatement cs = ParseStatement(false);
            // A label at the end of a block is rejected.
            if (cs == null)
            {
                throw new Exception("Missing statement after label '" + label + "'");
            }
            return new CodeLabelStatement(label, cs);
        }

        /// <summary>
        /// Lookahead for "[await] using name ="; the position is always restored in finally, so
        /// this consumes nothing.
        /// </summary>
        private bool IsUsingDeclarationStart(bool awaitAlreadyRead)
        {
            ReaderPosition rp = reader.SavePosition();
            try
            {
                if (awaitAlreadyRead)
                {
                    CodeToken awaitToken = SkipBlanksAndRead(false);
                    if (awaitToken.Type != CodeTokenType.Keyword || awaitToken.Value != "await")
                    {
                        return false;
                    }
                }
                if (SkipBlanksAndRead(false).Value != "using")
                {
                    return false;
                }
                if (SkipBlanksAndRead(false).Type != CodeTokenType.Identity)
                {
                    return false;
                }
                // Only an "=" after the name confirms a declaration; "using x" alone stays an
                // expression.
                return SkipBlanksAndPeek(true) == new CodeToken(CodeTokenType.Operator, "=");
            }
            finally
            {
                reader.LoadPosition(rp);
            }
        }

        /// <summary>
        /// Reads one or more name = value pairs; each name must be an identifier and each must have
        /// an initializer.
        /// </summary>
        private CodeStatement ParseUsingStatement(bool awaitAlreadyRead)
        {
            if (awaitAlreadyRead)
            {
                ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "await"));
            }
            if (SkipBlanksAndRead(false).Value != "using")
            {
                throw new Exception("using declaration requires 'using'");
            }
            var vs = new CodeVariableDeclarationStatement(awaitAlreadyRead ? "await using" : "using");
            for (; ; )
            {
                CodeToken id = SkipBlanksAndRead(false);
                if (id.Type != CodeTokenType.Identity)
                {
                    throw new Exception("using declaration requires an identifier");
                }
                var vd = new CodeVariableDeclarationExpression();
                vd.VariableName = new CodeIdentityExpression(id.Value);
                ReadAndCheckToken(new CodeToken(CodeTokenType.Operator, "="));
                vd.InitExpression = ParseFullExpression(true, false);
                vs.Variables.Add(vd);
                if (reader.PeekToken(true).Type != CodeTokenType.Comma)
                {
                    break;
                }
                reader.ReadToken(true);
            }
            return vs;
        }

        /// <summary>
        /// The same lookahead as IsUsingDeclarationStart, but it requires "of" after the name, for
        /// for-of heads.
        /// </summary>
        private bool IsUsingForOfDeclarationStart(bool awaitAlreadyRead)
        {
            ReaderPosition rp = reader.SavePosition();
            try
            {
                if (awaitAlreadyRead)
                {
                    CodeToken awaitToken = SkipBlanksAndRead(false);
                    if (awaitToken.Type != CodeTokenType.Keyword || awaitToken.Value != "await")
                    {
                        return false;
                    }
                }
                if (SkipBlanksAndRead(false).Value != "using")
                {
                    return false;
                }
                if (SkipBlanksAndRead(false).Type != CodeTokenType.Identity)
                {
                    return false;
                }
                return SkipBlanksAndPeek(false) == new CodeToken(CodeTokenType.Keyword, "of");
            }
            finally
            {
                reader.LoadPosition(rp);
            }
        }

        /// <summary>
        /// Only the declaration is read; of stays for ParseForStatement, and no initializer is
        /// taken.
        /// </summary>
        private CodeStatement ParseUsingForOfStatement(bool awaitAlreadyRead)
        {
            if (awaitAlreadyRead)
            {
                ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "await"));
            }
            if (SkipBlanksAndRead(false).Value != "using")
            {
                throw new Exception("using for-of declaration requires 'using'");
            }
            CodeToken id = SkipBlanksAndRead(false);
            if (id.Type != CodeTokenType.Identity)
            {
                throw new Exception("using for-of declaration requires an identifier");
            }
            var vs = new CodeVariableDeclarationStatement(awaitAlreadyRead ? "await using" : "using");
            var vd = new CodeVariableDeclarationExpression();
            vd.VariableName = new CodeIdentityExpression(id.Value);
            vs.Variables.Add(vd);
            return vs;
        }

        /// <summary>
        /// Each declarator stops at a comma through the skip rule, which is popped in finally. The
        /// loop continues only while a comma follows.
        /// </summary>
        private CodeStatement ParseVarStatement(string vartype, bool processExport = false, bool exportAlreadyRead = false)
		{
            // From the statement switch both flags are true, because export was consumed there.
            if (processExport && !exportAlreadyRead)
            {
                this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "export"));
            }

            this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, vartype));

            var vs = new CodeVariableDeclarationStatement(vartype);

            vs.IsExport = processExport;

            this.PushSkipExceptionToken(new CodeToken(CodeTokenType.Comma), true);
			try
			{
                CodeExpression exp = this.ParseLazyExpression(true);
				while (true)
				{
					var vd = new CodeVariableDeclarationExpression();
					vd.VariableName = exp;

                    // Names are read as lazy expressions, so destructuring patterns work as
                    // declarators.
                    if (this.SkipBlanksAndPeek(true) == new CodeToken(CodeTokenType.Operator, "="))
					{
						this.reader.ReadToken(true);
						// Initializers are full expressions without commas; the comma rule also
						// stops them at the next declarator, and in a for head the in and of rules
						// stop them too.
						vd.InitExpression = this.ParseFullExpression(true, false);
					}

					vs.Variables.Add(vd);
					// Without "=" the declarator keeps no initializer, so var a, b; gives two
					// names.
					if (this.reader.PeekToken(true).Type != CodeTokenType.Comma)
					{
						break;
					}
					this.reader.ReadToken(true);
					exp = this.ParseLazyExpression(true);
				}
			}
			finally
			{
				this.PopSkipExceptionToken();
			}
			return vs;
		}

		private CodeStatement ParseIfStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "if"));
			this.ReadAndCheckToken(CodeTokenType.QuoteStart);
			var ic = new CodeIfElseStatement();
			ic.TrueBlock = new CodeBlock(this.body);
			// The condition may contain commas; the true branch is one block that ParseToBlock
			// fills.
			ic.Condition = this.ParseFullExpression(true, true);
			this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
			this.ParseToBlock(ic.TrueBlock);
			// else goes to the nearest if, because an inner if takes any else after its own branch
			// first.
			if (this.SkipBlanksAndPeek(false) == new CodeToken(CodeTokenType.Keyword, "else"))
			{
				this.reader.ReadToken(false);
				ic.ElseBlock = new CodeBlock(this.body);
				this.ParseToBlock(ic.ElseBlock);
			}
			return ic;
		}

		/// <summary>
		/// Handles for(;;), for-in/of and for await. The optional "await" precedes "(".
		/// </summary>
		private CodeStatement ParseForStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "for"));
			bool hasAwait = false;
			CodeToken ct1 = this.SkipBlanksAndRead(false);
			// In for await ( ... ) the await is read before the "(", which is then required.
			if (ct1.Value == "await")
			{
				hasAwait = true;
				this.ReadAndCheckToken(CodeTokenType.QuoteStart);
			}
			else if (ct1.Type != CodeTokenType.QuoteStart)
			{
				throw new Exception("Invalid token " + ct1.ToString());
			}
			CodeStatement firststat = null;
			// An empty first clause, as in for (;;), leaves firststat null.
			if (this.SkipBlanksAndPeek(false).Type != CodeTokenType.Semicolon)
			{
                // using declarations are checked first, because in a for-of head they have no
                // initializer.
                if (IsUsingForOfDeclarationStart(false))
                {
                    firststat = ParseUsingForOfStatement(false);
                }
                else if (IsUsingForOfDeclarationStart(true))
                {
                    firststat = ParseUsingForOfStatement(true);
                }
                else
                {
                    // While the head statement is parsed, "in" and "of" end the expression so they
                    // can be read here as the loop kind.
                    this.PushSkipExceptionToken(new CodeToken(CodeTokenType.Keyword, "in"), true);
                    this.PushSkipExceptionToken(new CodeToken(CodeTokenType.Keyword, "of"), true);
                    // InternalParseStatement is used instead of ParseStatement so that a following
                    // ";" is left for the check below.
                    firststat = this.InternalParseStatement(false);
                    this.PopSkipExceptionToken();
                    this.PopSkipExceptionToken();
                }
                // The head may only be an expression or a declaration; null is not allowed here.
                if (!(firststat is CodeExpressionStatement) && !(firststat is CodeVariableDeclarationStatement))
				{
					throw new Exception("Unexpected Statement : " + firststat.GetType().Name);
				}
			}
			// The token after the head decides the form: ";" gives a classic loop, in or of a
			// for-in or for-of loop.
			CodeToken ct2 = this.SkipBlanksAndRead(false);
			if (ct2.Type == CodeTokenType.Semicolon)
			{
				var forc = new CodeForStatement();
				forc.HasAwait = hasAwait;
				forc.Initialize = firststat;
				// Empty condition and update clauses are allowed, so the parse does not throw and
				// returns null.
				forc.Condition = this.ParseFullExpression(false, true);
				this.ReadAndCheckToken(CodeTokenType.Semicolon);
				forc.Finally = this.ParseFullExpression(false, true);
				this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
				forc.Block = new CodeBlock(this.body);
				this.ParseToBlock(forc.Block);
				return forc;
			}
			if (ct2 == new CodeToken(CodeTokenType.Keyword, "in") || ct2 == new CodeToken(CodeTokenType.Keyword, "of"))
			{
				var forc = new CodeForInOfStatement(ct2.Value);
				forc.HasAwait = hasAwait;
				forc.Statement = firststat;
				// The iterated expression may contain commas.
				forc.Expression = this.ParseFullExpression(true, true);
				this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
				forc.Block = new CodeBlock(this.body);
				this.ParseToBlock(forc.Block);
				return forc;
			}
			throw new Exception("Unexpected Token " + ct2.ToString());
		}

		private CodeStatement ParseWithStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "with"));
			this.ReadAndCheckToken(CodeTokenType.QuoteStart);
			var wc = new CodeWithStatement();
			wc.Expression = this.ParseFullExpression(true, true);
			this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
			wc.Block = new CodeBlock(this.body);
			this.ParseToBlock(wc.Block);
			return wc;
		}

		private CodeStatement ParseSwitchStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "switch"));
			this.ReadAndCheckToken(CodeTokenType.QuoteStart);
			var sc = new CodeSwitchStatement();
			sc.Condition = this.ParseFullExpression(true, true);
			this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
			this.ReadAndCheckToken(CodeTokenType.BlockStart);
			// Cases are parsed by a child parser whose owner is the switch, so each case or
			// default becomes a CodeCaseStatement in sc.Cases.
			new CodeParser(this.reader, this.root, this.body, sc.Cases, sc).ParseBlock();
			this.ReadAndCheckToken(CodeTokenType.BlockEnd);
			return sc;
		}

		private CodeStatement ParseCaseStatement()
		{
			CodeToken ct = this.SkipBlanksAndRead(false);
			if (ct.Type != CodeTokenType.Keyword)
			{
				throw new Exception("Unexpected Token : " + ct.ToString());
			}
			if (ct.Value != "case" && ct.Value != "default")
			{
				throw new Exception("Unexpected Token : " + ct.ToString());
			}
			var cc = new CodeCaseStatement();
			cc.Block = new CodeBlock(this.body);
			if (ct.Value == "case")
			{
				// default has no condition; a case value is a full expression without commas.
				cc.Condition = this.ParseFullExpression(true, false);
			}
			// The case body runs until the next case/default or "}", because
			// InternalParseStatementCore returns null there when the owner is a case.
			this.ReadAndCheckToken(CodeTokenType.Colon);
			new CodeParser(this.reader, this.root, this.body, cc.Block.Statements, cc).ParseBlock();
			return cc;
		}

		private CodeStatement ParseWhileStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "while"));
			var wc = new CodeWhileStatement();
			wc.Block = new CodeBlock(this.body);
			this.ReadAndCheckToken(CodeTokenType.QuoteStart);
			wc.Condition = this.ParseFullExpression(true, true);
			this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
			this.ParseToBlock(wc.Block);
			return wc;
		}

		private CodeStatement ParseDoWhileStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "do"));
			var dc = new CodeDoWhileStatement();
			dc.Block = new CodeBlock(this.body);
			this.ParseToBlock(dc.Block);
			// while must follow the body of a do statement.
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "while"));
			this.ReadAndCheckToken(CodeTokenType.QuoteStart);
			dc.Condition = this.ParseFullExpression(true, true);
			this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
			// The semicolon after do ... while is optional and consumed here when present.
			if (this.SkipBlanksAndPeek(false).Type == CodeTokenType.Semicolon)
			{
				this.reader.ReadToken(false);
			}
			return dc;
		}

		private CodeStatement ParseTryStatement()
		{
			this.ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "try"));
			var tc = new CodeTryStatement();
			tc.TryBlock = new CodeBlock(this.body);
            this.ReadAndCheckToken(CodeTokenType.BlockStart);
            // The try node owns its blocks, so statements inside see the try as their owner.
            new CodeParser(this.reader, this.root, this.body, tc.TryBlock.Statements, tc).ParseBlock();
            this.ReadAndCheckToken(CodeTokenType.BlockEnd);
            // The catch parameter is optional; "catch {" skips it.
            if (this.SkipBlanksAndPeek(false) == new CodeToken(CodeTokenType.Keyword, "catch"))
			{
				this.reader.ReadToken(false);
                if (this.SkipBlanksAndPeek(false).Type != CodeTokenType.BlockStart)
                {
                    this.ReadAndCheckToken(CodeTokenType.QuoteStart);
                    // The catch binding is a full expression, so a pattern such as catch ({
                    // message }) is accepted.
                    tc.CatchExpression = this.ParseFullExpression(true, false);
                    this.ReadAndCheckToken(CodeTokenType.QuoteEnd);
                }
				tc.CatchBlock = new CodeBlock(this.body);
                this.ReadAndCheckToken(CodeTokenType.BlockStart);
                new CodeParser(this.reader, this.root, this.body, tc.CatchBlock.Statements, tc).ParseBlock();
                this.ReadAndCheckToken(CodeTokenType.BlockEnd);                
            }
			// finally is checked on its own, so try with only finally, or with both catch and
			// finally, parses.
			if (this.SkipBlanksAndPeek(false) == new CodeToken(CodeTokenType.Keyword, "finally"))
			{
				this.reader.ReadToken(false);
				tc.FinallyBlock = new CodeBlock(this.body);
                this.ReadAndCheckToken(CodeTokenType.BlockStart);
                new CodeParser(this.reader, this.root, this.body, tc.FinallyBlock.Statements, tc).ParseBlock();
                this.ReadAndCheckToken(CodeTokenType.BlockEnd);                
            }
			return tc;
		}

		/// <summary>
		/// Walks the whole tree after parsing and replaces each binary node with its re-balanced
		/// form. This has to run before SetAsParentOfChildren, because replaced nodes need their
		/// parent links set.
		/// </summary>
		private static void AdjustOperatorPriority(CodeObject obj)
		{
			for (int i = 0; i < obj.ChildCount; i++)
			{
				// Js code maybe: var bool = true && document.getElementById('result') != null;
				// Comparison priority must higher than "&&"

				CodeObject child = obj.GetChild(i);
				if (child != null)
				{
					CodeBinaryOperatorExpression boe = child as CodeBinaryOperatorExpression;
					if (boe == null)
					{
						// Non-binary nodes are walked into directly; binary nodes are re-balanced
						// first and then walked from their replacement.
						CodeParser.AdjustOperatorPriority(child);
					}
					else
					{
						CodeBinaryOperatorExpression boe2 = CodeParser.AdjustBinaryOperator(boe);
						if (boe2 != boe)
						{
							// The replacement is written back into the parent slot; otherwise the
							// rotated node would be lost.
							obj.SetChild(i, boe2);
						}
						CodeParser.AdjustOperatorPriority(boe2);
					}
				}
			}
		}

		/// <summary>
		/// Re-balances a binary node whose child was built with the wrong precedence, recursing
		/// until no rotation applies. Left example: (a &amp;&amp; b) == c has child priority 3
		/// below 7, so it becomes a &amp;&amp; (b == c). Right example: a * (b + c) has 12 &gt;=
		/// 11, so it becomes (a * b) + c.
		/// </summary>
		private static CodeBinaryOperatorExpression AdjustBinaryOperator(CodeBinaryOperatorExpression boe)
		{
			var bel = boe.LeftExpression as CodeBinaryOperatorExpression;
            var ber = boe.RightExpression as CodeBinaryOperatorExpression;
            
			if (bel == null && ber == null)
			{
				return boe;
			}

			// Left: var boola = 1 < 2 && 3 < 4  ->  var boola = (1<2 )&&(3<4)
			// Right: var boola =  1 < (2 && 3) < 4  ->  var boola = (1<(2 && 3) )<4
			//  (1<(2 && 3) ) != ((1<2) && 3) != (1<2) && (1 && 3)   

			int p = CodeParser.GetPriority(boe.Operator);
			
			if (bel != null)
			{
				int lp = CodeParser.GetPriority(bel.Operator);
				// A strictly lower priority on the left child rotates right. Equal priority stays
				// as it is, which keeps left-to-right grouping.
				if (lp < p)
				{
					// The rotation keeps the operands in order: (x op1 y) op2 z becomes x op1 (y
					// op2 z), and the new top node is adjusted again before AdjustOperatorPriority
					// visits its children.
					return (CodeParser.AdjustBinaryOperator(new CodeBinaryOperatorExpression(bel.LeftExpression, bel.Operator, new CodeBinaryOperatorExpression(bel.RightExpression, boe.Operator, boe.RightExpression))));
				}
			}
			
			if (ber != null)
			{
			    int rp = CodeParser.GetPriority(ber.Operator);
			    // On the right side, equal priority also rotates, so a - (b - c) built by a
			    // right-leaning parse becomes (a - b) - c. Assignments group to the right and stay.
			    if (p >= rp && p != -1)
			    {
			        // The operands again keep their order: x op1 (y op2 z) becomes (x op1 y) op2
			        // z.
			        return (CodeParser.AdjustBinaryOperator(new CodeBinaryOperatorExpression(new CodeBinaryOperatorExpression(boe.LeftExpression, boe.Operator, ber.LeftExpression), ber.Operator, ber.RightExpression)));
			    }
			}
			return boe;
		}

		/// <summary>
		/// Higher numbers bind tighter. Assignments get -1, so they never rotate below another
		/// operator. Any operator not listed gets 1, just above assignment and below "||".
		/// </summary>
		public static int GetPriority(string op)
		{
			switch (op)
			{
				case "=":
				case "*=":
				case "&=":
				case "|=":
				case "+=":
				case "-=":
				case "/=":
				case "%=":
				case "~=":
				case "^=":
                case "||=":
                case "**=":
                case ">>=":
                case "&&=":
                case "<<=":
                case ">>>=":
                case "??=":
                case "<<<=":
                    // Includes "<<<=", which has no JavaScript counterpart; it is still ranked as
                    // an assignment.
                    return -1;
                
                    //Logical Or
                case "||":
					return 2;
                //Logical And 
                    case "&&":
					return 3;
                // Bitwise Or
                    case "|":
					return 4;
                // Bitwise Xor
                    case "^":
					return 5;
                // Bitwise And
                    case "&":
					return 6;
                // Equality
                    case "==":
                    case "!=":
                    case "===":
                    case "!==":
                    return 7;
                // Nullish coalescing
                    case "??":
                    // "??" ranks with "||": JavaScript refuses to mix the two without parentheses,
                    // and both bind more loosely than every other binary operator.
                    return 2;
                //Relational
                    case "<":
                    case ">":
                    case "<=":
                    case ">=":
                    case "in":
                    case "instanceof":
                    return 9;
                // Bitshift
                    case "<<":
                    case ">>":
                    case ">>>":
                    return 10;
                //Additive
                    case "+":
                    case "-":
					return 11;
                    //Multiplicative
                    case "*":
                    case "/":
                    case "%":
                    return 12;
                // Exponentiation
                    case "**":
                    // ** ranks highest, so a * b ** c built as a * (b ** c) stays as it is, since
                    // 12 is below 13.
                    return 13;
                default:
					return 1;
			}
		}
	}
}
