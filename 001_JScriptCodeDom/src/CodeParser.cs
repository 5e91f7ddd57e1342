/*
 * Turns JavaScript-like source text into a tree of CodeDom-style nodes under a CodeRoot, and
 * gathers every comment into the root's Comments list. Parse builds one parser over a CodeReader,
 * and each brace-delimited body (bare blocks, functions, switch, case and try parts) is filled by
 * a fresh CodeParser that shares the same reader and root but writes to its own statement
 * collection under its own owner. Statements are read by peeking one token and dispatching on it.
 * Expressions are read in two stages: ParseLazyExpression reads a single primary or prefix form,
 * and ContinueExpression attaches whatever may follow it, repeated by ParseFullExpression until
 * nothing more attaches. A per-parser stack of token rules lets a caller make continuations stop
 * at a comma or at the keyword in, and three position fields record where each statement or
 * expression began. An exception thrown while the text is parsed surfaces from Parse as a
 * CodeParseException carrying the reader's line and index.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace JScriptCodeDom { 
	/// <summary>
	/// Holds the state for filling one statement collection. Nested bodies get their own instance,
	/// so owner and _skipexps are per body, while the reader is shared and its position carries
	/// over between instances.
	/// </summary>
	public class CodeParser {

        /// <summary>
        /// One entry of the _skipexps stack: a token to watch for during expression continuation,
        /// and whether meeting it ends the expression (bskip true) or lets normal handling go on.
        /// </summary>
        class TokenRule
        {
            public CodeToken token;
            public bool bskip;
        }


        /// <summary>
        /// Shared with every nested parser. Consuming a token here advances the position all of
        /// them see, which is how a sub-parser leaves the reader just before the closing brace for
        /// its caller to check.
        /// </summary>
        CodeReader reader;
        /// <summary>
        /// Receives every comment wherever it is found, and is passed as the root to new function
        /// expressions.
        /// </summary>
        CodeRoot root;
        /// <summary>
        /// Either the root or, inside a function, that function's Body; new CodeBlock and
        /// CodeFunctionExpression objects are created against it.
        /// </summary>
        CodeBody body;
        /// <summary>
        /// Target collection that ParseBlock appends to.
        /// </summary>
        CodeStatementCollection statements;
        /// <summary>
        /// Node whose body this parser fills; only the case/default dispatch reads it, to tell a
        /// switch body from a case body.
        /// </summary>
        CodeObject owner;

        /// <summary>
        /// Reader position at the first real token of the statement being parsed. It is saved and
        /// restored around each InternalParseStatement call, so a nested statement does not
        /// overwrite the value the outer one later stamps into CharIndex.
        /// </summary>
        int _statementpos = 0;
        /// <summary>
        /// Same save-and-restore scheme as _statementpos, for the token where a continuation began.
        /// </summary>
        int _continuepos = 0;
        /// <summary>
        /// Same save-and-restore scheme, for the first token of a primary expression.
        /// </summary>
        int _lazypos = 0;

        /// <summary>
        /// Stack of TokenRule, created on the first push; null means no rule is active. Parsing
        /// inside brackets, parentheses and braces swaps it to null and restores it afterwards.
        /// </summary>
        Stack _skipexps = null;
        /// <summary>
        /// Parses the whole text at top level. A null argument throws before anything is built.
        /// </summary>
        public static CodeRoot Parse(string code) {
            if (code == null) {
                throw new ArgumentNullException("code");
            }
            CodeRoot root = new CodeRoot();
            // The root serves as body, statement target and owner of the top-level parser, so a
            // case or default at top level ends in the 'Require switch block!' error.
            CodeParser parser = new CodeParser(new CodeReader(code), root, root, root.Statements, root);
            try {
                parser.ParseBlock();
            } catch (Exception e) {
                // The line and index describe where the reader stood when the failure happened,
                // and the message joins the inner message with the reader's description of that
                // spot.
                int line, index;
                string desc = parser.reader.GetPositionDescription(out line, out index);
                throw new CodeParseException(e.Message + " , " + desc, line, index, e);
            }
            // Reached only after a successful parse, once the whole tree exists.
            root.SetAsParentOfChildren();
            return root;
        }
        /// <summary>
        /// All five references are required. Nested parsers pass on the same reader and root and
        /// choose their own body, target collection and owner.
        /// </summary>
        private CodeParser(CodeReader codeReader, CodeRoot codeRoot, CodeBody codeBody, CodeStatementCollection codeStatements, CodeObject blockOwner) {
			if(codeReader == null) {
                throw new ArgumentNullException("codeReader");
			}
			if(codeRoot == null) {
                throw new ArgumentNullException("codeRoot");
			}
			if(codeBody == null) {
                throw new ArgumentNullException("codeBody");
			}
			if(codeStatements == null) {
                throw new ArgumentNullException("codeStatements");
			}
			if(blockOwner == null) {
                throw new ArgumentNullException("blockOwner");
			}
            reader = codeReader;
            root = codeRoot;
            body = codeBody;
            statements = codeStatements;
            owner = blockOwner;
        }

        /// <summary>
        /// Reads statements until ParseStatement returns null. That happens at end of input, at a
        /// '}' that stays unread for the caller to check, or at case/default while a case body is
        /// being filled.
        /// </summary>
        private void ParseBlock() {
			while(true) {
                CodeStatement statement = ParseStatement();
				if(statement == null) {
					break;
				}
				statements.Add(statement);
			}
		}

        /// <summary>
        /// Reads one statement, then records how it was terminated. A CodeSemicolonStatement is
        /// returned as it is, because its ';' was already consumed. Example: 'a = 1;\n' gives
        /// HaveSemicolon and HaveLineBreak, while 'a = 1\n' gives only HaveLineBreak.
        /// </summary>
        private CodeStatement ParseStatement() {
            CodeStatement statement = InternalParseStatement();
            if (statement is CodeSemicolonStatement) {
                return statement;
            }
            // Line breaks win over a semicolon: if any break follows, a ';' on a later line is
            // left to be read as its own empty statement.
            if (SkipBlanks() > 0) {
                statement.HaveLineBreak = true;
            } else if (reader.PeekToken().Type == CodeTokenType.Semicolon) {
                statement.HaveSemicolon = true;
                reader.ReadToken();
                // Breaks after the consumed ';' are counted too, so both flags can be set.
                if (SkipBlanks() > 0) {
                    statement.HaveLineBreak = true;
                }
            }
            return statement;

        }



        /// <summary>
        /// Consumes line breaks and comments and returns how many breaks it saw. The flag is passed
        /// through to the reader's PeekToken.
        /// </summary>
        private int SkipBlanks(bool previousIsExpression= false) {
            int breakcount = 0;
            while (true) {
                CodeToken token = reader.PeekToken(previousIsExpression);
                if (token.Type == CodeTokenType.LineBreak) {
                    reader.ReadToken();
                    breakcount++;
                    continue;
                }
                if (token.Type == CodeTokenType.Comment) {
                    // A comment whose text holds '\n' or '\r' counts as one break. Callers
                    // therefore treat a multi-line comment like a newline, for example when
                    // deciding whether return has an operand.
                    if (token.Value.IndexOf('\n') >= 0 || token.Value.IndexOf('\r') >= 0) {
                        breakcount++;
                    }
                    // Comments are moved to root.Comments rather than kept in the statement tree.
                    root.Comments.Add(new CodeComment(reader.ReadToken().Value));
                    continue;
                }

                break;


            }
            return breakcount;
        }

        /// <summary>
        /// Skips blanks, then consumes exactly one token and requires it to equal the given token
        /// under the CodeToken == operator. On a mismatch the token has still been consumed, and
        /// the plain Exception becomes a CodeParseException in Parse.
        /// </summary>
        private void ReadAndCheckToken(CodeToken equalto) {
            SkipBlanks();
            CodeToken token = reader.ReadToken();
            if (token == equalto) {
                return;
            }
            throw new Exception("Unexpected Token : " + token + " , Requires " + equalto);
        }
        /// <summary>
        /// Same check against the token type only, with any value accepted.
        /// </summary>
        private void ReadAndCheckToken(CodeTokenType equalto) {
            SkipBlanks();
            CodeToken token = reader.ReadToken();
            if (token.Type == equalto) {
                return;
            }
            throw new Exception("Unexpected Token : " + token + " , Requires " + equalto);
        }

      

        /// <summary>
        /// Stamps the returned statement's CharIndex with the position the core recorded at the
        /// statement's first real token. The core may parse nested statements on this same
        /// instance, through ParseToBlock's single-statement branch or the for initializer.
        /// Restoring _statementpos in finally keeps the outer statement from taking the inner
        /// statement's position.
        /// </summary>
        private CodeStatement InternalParseStatement() {
            int oldpos = _statementpos;
            try {
                CodeStatement statement = InternalParseStatementCore();
                if (statement != null) {
                    statement.CharIndex = _statementpos;
                }
                return statement;
            } finally {
                _statementpos = oldpos;
            }
        }
        private CodeStatement InternalParseStatementCore()
        {

            // Set again on every recursion below, so the value left is the position after any
            // skipped breaks, comments or commas.
            _statementpos = reader.Position;
            CodeToken token = reader.PeekToken();
            switch (token.Type)
            {

                #region None

                // End of input ends the block.
                case CodeTokenType.None:
                    {
                        return null;
                    }

                #endregion
                #region Line Break

                // Blank lines and comments before a statement are skipped by re-entering the core.
                case CodeTokenType.LineBreak:
                    {
                        reader.ReadToken();
                        return InternalParseStatementCore();
                    }

                #endregion
                #region Comment

                case CodeTokenType.Comment:
                    {
                        reader.ReadToken();
                        root.Comments.Add(new CodeComment(token.Value));
                        return InternalParseStatementCore();
                    }

                #endregion
                #region Comma

                // A stray comma between statements is discarded.
                case CodeTokenType.Comma:
                    {
                        reader.ReadToken(true);
                        return InternalParseStatementCore();
                    }

                #endregion
                #region HtmlComment Statement

                // An HTML comment marker stands as a statement of its own, holding the token text.
                case CodeTokenType.HtmlComment:
                    {
                        reader.ReadToken();
                        return new CodeHtmlCommentStatement(token.Value);
                    }

                #endregion
                #region Semicolon Statement

                // An empty statement. ParseStatement returns it without looking for a terminator.
                case CodeTokenType.Semicolon:
                    {
                        reader.ReadToken();
                        return new CodeSemicolonStatement();
                    }

                #endregion
                #region BlockEnd

                // The '}' is not consumed; whoever opened the block checks it with
                // ReadAndCheckToken.
                case CodeTokenType.BlockEnd: {
                        return null;
                    }

                #endregion
                #region BlockStart

                // A bare block gets its own parser. That parser writes into the block's statements
                // but keeps this parser's body and owner, so case/default inside the braces is
                // judged against the same owner as the enclosing body.
                case CodeTokenType.BlockStart: {
                        CodeBlockStatement statement = new CodeBlockStatement(body);
                        reader.ReadToken();
                        CodeParser subparser = new CodeParser(reader, root, body, statement.Block.Statements, owner);
                        subparser.ParseBlock();
                        ReadAndCheckToken(CodeTokenType.BlockEnd);
                        return statement;
                    }

                #endregion
                #region QuoteEnd

                // Closing tokens and infix punctuation cannot start a statement.
                case CodeTokenType.QuoteEnd: {
                        throw new Exception(" Unexpected Char : ')' ");
                    }

                #endregion
                #region BracketEnd

                case CodeTokenType.BracketEnd: {
                        throw new Exception(" Unexpected Char : ']' ");
                    }

                #endregion


                #region Colon

                case CodeTokenType.Colon: {
                        throw new Exception(" Unexpected Char : ':' ");
                    }

                #endregion
                #region Question

                case CodeTokenType.Question: {
                        throw new Exception(" Unexpected Char : '?' ");
                    }

                #endregion
                #region Dot

                case CodeTokenType.Dot: {
                        throw new Exception(" Unexpected Char : '.' ");
                    }

                #endregion

                #region Keyword

                case CodeTokenType.Keyword: {
                        switch (token.Value) {

                            #region Statements
                            case "var": return ParseVarStatement();
                            case "if": return ParseIfStatement();
                            case "for": return ParseForStatement();
                            case "while": return ParseWhileStatement();
                            case "do": return ParseDoWhileStatement();
                            case "with": return ParseWithStatement();
                            case "switch": return ParseSwitchStatement();
                            // Inside a switch body, where the owner is the switch, a case label
                            // starts a CodeCaseStatement. Inside a case body, returning null ends
                            // that case's ParseBlock and leaves the keyword unread, so the
                            // switch-level parser reads it next as a new case. Anywhere else it is
                            // an error.
                            case "case":
                            case "default": {
                                    if (owner is CodeSwitchStatement) {
                                        return ParseCaseStatement();
                                    }
                                    if (owner is CodeCaseStatement) {
                                        return null;
                                    }
                                    throw new Exception("Require switch block!");
                                }

                            case "try": return ParseTryStatement();

                            // The operand is parsed with errors suppressed, so it is null when no
                            // expression follows.
                            case "throw":
                            case "delete":
                                {
                                    reader.ReadToken();
                                    return new CodeSimpleStatement(token.Value + " ", ParseFullExpression(false), null);
                                }

                            #region Simple Statements

                            // A line break right after the keyword means there is no operand, so
                            // 'return\nx' yields a bare return and then a separate statement x.
                            // Without a break the operand is optional: in 'return;'
                            // ParseLazyExpressionCore reaches its default branch on ';' and
                            // returns null.
                            case "continue":
                            case "break":
                            case "return":
                                {
                                    reader.ReadToken();
                                    if (SkipBlanks() > 0) {
                                        return new CodeSimpleStatement(token.Value, null, null);
                                    } else {
                                        // The keyword text carries a trailing space only when an
                                        // operand is attempted.
                                        return new CodeSimpleStatement(token.Value + " ", ParseFullExpression(false), null);
                                    }
                                }

                            #endregion

                            #endregion

                            #region Expressions

                            // Keywords that can begin an expression are parsed as an expression
                            // statement.
                            case "typeof":
                            case "function":
                            case "new":
                            case "void":
                            case "true":
                            case "false":
                            case "null":
                            case "this": {
                                    CodeExpression expr = ParseFullExpression();
                                    return expr.CreateStatement();
                                }

                            #endregion


                        }
                        // Any other keyword here, such as else, catch, finally or in, is an error
                        // at the start of a statement.
                        throw new Exception("Unexpected Keyword:" + token.Value);
                    }

                #endregion
                #region Identity

                case CodeTokenType.Identity:
                    {
                        // One token of lookahead past the identifier decides the form: 'name:' is
                        // a label, and anything else is an expression.
                        if (reader.PeekNextToken(true).Type == CodeTokenType.Colon) {
                            return ParseLabelStatement();
                        }
                        CodeExpression expr = ParseFullExpression();
                        return expr.CreateStatement();
                    }

                #endregion
                #region Others
                // Tokens that can begin an expression: literals, '(' or '[' openers, and prefix
                // operators.
                case CodeTokenType.Number:
                case CodeTokenType.String:
                case CodeTokenType.AspNetExpression:
                case CodeTokenType.RegExp:
                case CodeTokenType.BracketStart:
                case CodeTokenType.QuoteStart:
                case CodeTokenType.Operator:
                    {
                        CodeExpression expr = ParseFullExpression();
                        return expr.CreateStatement();
                    }

                #endregion

                #region Undefined

                default:
                    throw new Exception("Unexpected CodeTokenType : " + token.Type);

                #endregion

			}
		}

        #region ContinueExpression

        /// <summary>
        /// Adds a rule that ContinueExpressionCore checks before it dispatches. Each caller pops
        /// its rule after the guarded parse, so the rule lasts only for that scope.
        /// </summary>
        void PushSkipExceptionToken(CodeToken token, bool bskip) {
            if (_skipexps == null) {
                _skipexps = new Stack();
            }
            TokenRule rule = new TokenRule();
            rule.token = token;
            rule.bskip = bskip;
            _skipexps.Push(rule);
        }
        /// <summary>
        /// Removes the newest rule. Calling it before any stack was created throws
        /// InvalidOperationException.
        /// </summary>
        void PopSkipExceptionToken() {
            if (_skipexps == null) {
                throw new InvalidOperationException();
            }
            _skipexps.Pop();
        }

        /// <summary>
        /// Wraps the core in the same way InternalParseStatement does. A node newly built by this
        /// step gets CharIndex set to where the continuation token was met. When nothing attached,
        /// leftexp comes back unchanged and keeps its own CharIndex.
        /// </summary>
        private CodeExpression ContinueExpression(CodeExpression leftexp, bool allowcommer) {

            int oldpos = _continuepos;
            try {
                CodeExpression expr = ContinueExpressionCore(leftexp, allowcommer);
                if (expr != null && expr != leftexp) {
                    expr.CharIndex = _continuepos;
                }
                return expr;
            } finally {
                _continuepos = oldpos;
            }
        
        }
        /// <summary>
        /// Looks at the token after leftexp. It either returns leftexp unchanged, meaning the
        /// expression is complete, or consumes tokens and returns a new node with leftexp inside
        /// it. ParseFullExpression calls it repeatedly until the same object comes back.
        /// </summary>
        private CodeExpression ContinueExpressionCore(CodeExpression leftexp, bool allowcommer) {

            _continuepos = reader.Position;
            CodeToken token = reader.PeekToken(true);
            if (_skipexps != null) {
                // Stack enumeration runs from the newest rule to the oldest, so the innermost rule
                // for a token decides. With bskip true the expression stops here and the token
                // stays for the code that pushed the rule; with bskip false the search stops and
                // the switch below handles the token.
                foreach (TokenRule rule in _skipexps) {
                    if (rule.token == token) {
                        if (rule.bskip) {
                            return leftexp;
                        }
                        break;
                    }
                }
            }
            switch (token.Type)
            {

                #region None

                case CodeTokenType.None:
                    {
                        return leftexp;
                    }

                #endregion
                #region Keyword

                case CodeTokenType.Keyword:
                    {
                        switch (token.Value) {

                            #region As Operator

                            // in and instanceof become binary operators, and their right side is
                            // parsed with top-level commas not allowed.
                            case "in":
                            case "instanceof":
                                {
                                    reader.ReadToken(true);
                                    CodeExpression expr = ParseFullExpression(true, false);
                                    return new CodeBinaryOperatorExpression(leftexp, token.Value, expr);
                                }


                            #endregion

                            // Every other keyword ends the expression and is left for the
                            // statement parser.
                            case "var":
                            case "if":
                            case "for":
                            case "while":
                            case "do":
                            case "switch":
                            case "with":
                            case "case":
                            case "default":
                            case "try":
                            case "function":
                            case "throw":
                            case "delete":
                            case "break":
                            case "continue":
                            case "return":
                            case "new":
                            case "void":
                            case "true":
                            case "false":
                            case "null":
                            case "catch":
                            case "finally":
                            case "else":
                            case "typeof":
                                break;

                        }
                        return leftexp;
                    }

                #endregion


                #region Identity

                // An identifier, literal or regex right after a complete expression cannot
                // continue it, so the expression ends and that token starts what follows.
                case CodeTokenType.Identity:
                    {
                        return leftexp;
                    }
                #endregion
                #region Number

                case CodeTokenType.Number:
                    {
                        return leftexp;
                    }
                #endregion
                #region String

                case CodeTokenType.String:
                    {
                        return leftexp;
                    }
                #endregion
                #region AspNetExpression
                case CodeTokenType.AspNetExpression:
                    {
                        return leftexp;
                    }
                #endregion
                #region RegExp
                case CodeTokenType.RegExp:
                    {
                        return leftexp;
                    }
                #endregion

                #region Comment

                // Comments and line breaks inside an expression are skipped, so 'a\n+ b' continues
                // as a + b. Whether a newline ends a statement is decided only by the token after
                // it.
                case CodeTokenType.Comment:
                    {
                        reader.ReadToken(true);
                        root.Comments.Add(new CodeComment(token.Value));
                        return ContinueExpressionCore(leftexp, allowcommer);
                    }

                #endregion

                #region line break

                case CodeTokenType.LineBreak:
                    {
                        reader.ReadToken(true);
                        return ContinueExpressionCore(leftexp, allowcommer);
                    }
                #endregion

                #region BlockStart
                case CodeTokenType.BlockStart:
                    {
                        return leftexp;
                    }

                #endregion
                #region BlockEnd
                case CodeTokenType.BlockEnd:
                    {
                        return leftexp;
                    }
                #endregion
                #region BracketStart

                // a[i] is built as a bracket call whose arguments come from
                // ParseCommaSplitedCollection. The rules are cleared while the arguments are
                // parsed, so an outer rule such as the one for-in pushes for 'in' does not cut off
                // 'a[k in b]'. The finally restores the rules and then requires the ']'.
                case CodeTokenType.BracketStart:
                    {
                        reader.ReadToken(true);
                        Stack old = _skipexps;
                        _skipexps = null;
                        try {
                            CodeExpression expr = new CodeBracketCallExpression(leftexp, ParseCommaSplitedCollection());
                            return expr;
                        } finally {
                            _skipexps = old;
                            ReadAndCheckToken(CodeTokenType.BracketEnd);
                        }
                    }

                #endregion
                #region BracketEnd
                case CodeTokenType.BracketEnd:
                    {
                        return leftexp;
                    }

                #endregion


                #region QuoteStart
                // Same as the bracket case, for a call in parentheses. A chain like f(1)(2) comes
                // from ParseFullExpression calling again on the first call.
                case CodeTokenType.QuoteStart:
                    {
                        reader.ReadToken(true);
                        Stack old = _skipexps;
                        _skipexps = null;
                        try {
                            CodeExpression expr = new CodeFunctionCallExpression(leftexp, ParseCommaSplitedCollection());
                            return expr;
                        } finally {
                            _skipexps = old;
                            ReadAndCheckToken(CodeTokenType.QuoteEnd);
                        }
                    }

                #endregion
                #region QuoteEnd
                case CodeTokenType.QuoteEnd:
                    {
                        return leftexp;
                    }
                #endregion

                #region Operator

                case CodeTokenType.Operator:
                    {
                        // '=>' after a single expression makes that expression the lone parameter
                        // of an arrow function; the '=>' is left for ParseArrowFunctionExpression
                        // to read.
                        if (token.Value == "=>") {
                            return ParseArrowFunctionExpression(leftexp);
                        }
                        reader.ReadToken(true);
                        switch (token.Value) {
                            // ++ or -- after an operand is postfix, so the prefix flag is false
                            // and nothing further is parsed.
                            case "--":
                            case "++": {
                                    return new CodeUnaryOperatorExpression(token.Value, false, leftexp);
                                }
                        }

                        // Every other operator, assignment included, takes the whole rest of the
                        // expression as its right operand, so the tree nests to the right with no
                        // precedence. 'a * b + c' is built as a * (b + c), and 'x = y = 1' as x =
                        // (y = 1).
                        return new CodeBinaryOperatorExpression(leftexp, token.Value, ParseFullExpression(true, false));
                    }

                #endregion
                #region Comma
                // A comma joins only one following primary, and the ParseFullExpression loop then
                // keeps extending. For 'a, b + c' that gives (a, b) first and then ((a, b) + c).
                // When commas are not allowed, the comma is left for the caller, such as an
                // argument list.
                case CodeTokenType.Comma: {
                        if (allowcommer) {
                            reader.ReadToken(true);
                            return new CodeCommaExpression(leftexp, ParseLazyExpression(true));
                        }
                        return leftexp;
                    }



                #endregion
                #region Colon

                // A ':' belongs to an enclosing ternary, object literal or case, and it ends the
                // expression.
                case CodeTokenType.Colon: {
                        return leftexp;
                    }
                #endregion
                #region Question
                // A '?' starts a conditional with the expression so far as its test.
                case CodeTokenType.Question:    {
                        return ParseQuestionExpression(leftexp);
                    }
                #endregion
                #region Semicolon

                case CodeTokenType.Semicolon: {
                        return leftexp;
                    }

                #endregion
                #region HtmlComment

                case CodeTokenType.HtmlComment: {
                        return leftexp;
                    }

                #endregion

                #region Dot
                case CodeTokenType.Dot: {
                        reader.ReadToken(true);
                        // A keyword after a dot becomes a string index, so 'o.default' is stored
                        // as o["default"].
                        if (reader.PeekToken(true).Type == CodeTokenType.Keyword) {
                            CodeExpressionCollection args = new CodeExpressionCollection();
                            args.Add(new CodeStringExpression(reader.ReadToken(true).Value));
                            return new CodeBracketCallExpression(leftexp, args);
                        }
                        // Any other name becomes a member access whose right side is a single
                        // primary, so 'a.b.c' is built in two rounds of the ParseFullExpression
                        // loop.
                        return new CodeMemberAccessExpression(leftexp, ParseLazyExpression(true));


                    }
                #endregion

                #region Undefined

                default:
                    throw new Exception("Unexpected CodeTokenType : " + token.Type);

                #endregion

			}
		}

        #endregion
        #region ParseLazyExpression

        /// <summary>
        /// Parses one primary expression or prefix form and nothing after it. With bthrowerr false
        /// it returns null where no expression can start, which callers use for optional parts such
        /// as an empty for condition; with it true those places throw.
        /// </summary>
        private CodeExpression ParseLazyExpression(bool bthrowerr) {
            int oldpos = _lazypos;
            try {
                CodeExpression expr = ParseLazyExpressionCore(bthrowerr);
                if (expr != null) {
                    expr.CharIndex = _lazypos;
                }
                return expr;
            } finally {
                _lazypos = oldpos;
            }
        }
        private CodeExpression ParseLazyExpressionCore(bool bthrowerr) {

            _lazypos = reader.Position;
            CodeToken token = reader.PeekToken();
            switch (token.Type)
            {

                #region None

                // End of input.
                case CodeTokenType.None:
                    {
                        if (bthrowerr) {
                            throw new Exception("Unexpected End");
                        }
                        return null;
                    }

                #endregion
                #region Line Break

                // Line breaks before the primary are skipped.
                case CodeTokenType.LineBreak:
                    {
                        reader.ReadToken();
                        return ParseLazyExpressionCore(bthrowerr);
                    }

                #endregion
                #region Keyword

                case CodeTokenType.Keyword:
                    {
                        switch (token.Value) {
                            // A function keyword in expression position is a function expression,
                            // named or not.
                            case "function": {
                                    return ParseFunctionExpression();
                                }
                            // typeof, new and void wrap only the next primary, and what follows
                            // attaches to the wrapper. For 'new Foo(1)' this returns New(Foo);
                            // ContinueExpression then sees '(' and builds FunctionCall(New(Foo),
                            // [1]).
                            case "typeof":
                                {
                                    reader.ReadToken();
                                    CodeExpression expr = ParseLazyExpression(true);
                                    return new CodeTypeOfExpression(expr);
                                }
                            case "new":
                                {
                                    reader.ReadToken();
                                    CodeExpression expr = ParseLazyExpression(true);
                                    return new CodeNewExpression(expr);
                                }
                            case "void":
                                {
                                    reader.ReadToken();
                                    CodeExpression expr = ParseLazyExpression(true);
                                    return new CodeVoidExpression(expr);
                                }
                            
                            case "true":
                            case "false":
                            case "null":
                                {
                                    reader.ReadToken();
                                    return new CodeSimpleExpression(token.Value);
                                }
                            case "this":
                                {
                                    reader.ReadToken();
                                    return new CodeThisExpression();
                                }


                            // Statement keywords and operator keywords cannot begin an expression.
                            case "var":
                            case "if":
                            case "for":
                            case "while":
                            case "do":
                            case "switch":
                            case "with":
                            case "case":
                            case "default":
                            case "try":
                            case "throw":
                            case "delete":
                            case "break":
                            case "continue":
                            case "return":
                            case "catch":
                            case "finally":
                            case "else":
                            case "in":
                            case "instanceof":
                                break;



                        }

                        if (bthrowerr) {
                            throw new Exception("Unexpected Keyword:" + token.Value);
                        }

                        return null;


                    }

                #endregion
                #region Others

                case CodeTokenType.Identity:
                    {
                        // async is taken as a modifier only when function follows. Otherwise the
                        // reader position is rewound and async is read below as an ordinary
                        // identifier.
                        if (token.Value == "async") {
                            int oldpos = reader.Position;
                            reader.ReadToken();
                            CodeToken tok = reader.PeekToken(true);
                            if (tok.Type == CodeTokenType.Keyword && tok.Value == "function") {
                                CodeFunctionExpression expr = ParseFunctionExpression();
                                expr.IsAsync = true;
                                return expr;
                            } else {
                                reader.Position = oldpos;
                            }
                        }

                        // await wraps the next primary, so 'await a.b()' is built as Await(a),
                        // with .b and the call attached afterwards by the continuation loop.
                        if (token.Value == "await") {
                            reader.ReadToken();
                            return new CodeAwaitExpression(ParseLazyExpression(true));
                        }

                        reader.ReadToken();
                        return new CodeIdentityExpression(token.Value);
                    }
                // A regular expression arrives from the reader as one token and is kept as literal
                // text.
                case CodeTokenType.RegExp: {
                        reader.ReadToken();
                        return new CodeSimpleExpression(token.Value);
                    }
                case CodeTokenType.String:
                    {
                        reader.ReadToken();
                        return new CodeStringExpression(token.Value);
                    }
                case CodeTokenType.AspNetExpression:
                    {
                        reader.ReadToken();
                        return new CodeAspNetExpression(token.Value);
                    }
                case CodeTokenType.Number:
                    {
                        reader.ReadToken();
                        return new CodeNumberExpression(token.Value);
                    }
                // '{', '[' and '(' in expression position open an object literal, an array literal
                // or a parenthesised group. Rules are cleared while inside and restored
                // afterwards, because a comma or in inside the brackets belongs to the bracketed
                // expression.
                case CodeTokenType.BlockStart: {
                        Stack old = _skipexps;
                        _skipexps = null;
                        try {
                            return ParseBlockObjectExpression();
                        } finally {
                            _skipexps = old;
                        }
                    }
                case CodeTokenType.BracketStart:
                    {
                        Stack old = _skipexps;
                        _skipexps = null;
                        try {
                            return ParseBracketArrayExpression();
                        } finally {
                            _skipexps = old;
                        }
                    }
                case CodeTokenType.QuoteStart:
                    {
                        Stack old = _skipexps;
                        _skipexps = null;
                        try {
                            return ParseQuoteExpression();
                        } finally {
                            _skipexps = old;
                        }
                    }
                case CodeTokenType.Operator:
                    {
                        switch (token.Value) {
                            case "--":
                            case "-":
                            case "++":
                            case "+":
                            case "!":
                            case "~":
                                {
                                    reader.ReadToken();
                                    return new CodeUnaryOperatorExpression(token.Value, true, ParseLazyExpression(true));
                                }
                            // A '/' at the start of an expression means the reader did not produce
                            // a regex token here, which is always an error.
                            case "/": {
                                    throw new Exception("RegExpression Should Parse In Reader , Or Unexpected Operator:" + token.Value);
                                }
                            // Other operators, such as '*' or '=', cannot start an expression.
                            default: {
                                    if (bthrowerr) {
                                        throw new Exception("Unexpected Operator:" + token.Value);
                                    }
                                    return null;
                                }
                        }
                    }

                #endregion

                #region Comment

                // Comments before the primary go to root.Comments and are skipped.
                case CodeTokenType.Comment:
                    {
                        reader.ReadToken();
                        root.Comments.Add(new CodeComment(token.Value));
                        return ParseLazyExpressionCore(bthrowerr);
                    }


                #endregion

                #region Undefined

                // Any other token, including ';', ')' and ']', means there is no expression here.
                default: {
                        if (bthrowerr) {
                            throw new Exception("Unexpected Token " + token);
                        }
                        return null;
                    }

                #endregion

			}
		}

        #endregion
        #region ParseFullExpression

        /// <summary>
        /// Reads one primary, then applies ContinueExpression until it returns the same object,
        /// wrapping the result further on each round. Example: 'a.b(c)' goes a, then
        /// MemberAccess(a, b), then FunctionCall(that, [c]), then stops. A null primary, possible
        /// only with bthrowerror false, is returned at once. allowcommer decides whether a
        /// top-level comma extends the expression or ends it.
        /// </summary>
        private CodeExpression ParseFullExpression(bool bthrowerror = true, bool allowcommer=true)
        {
            CodeExpression expr = ParseLazyExpression(bthrowerror);
            if (expr == null) {
                return expr;
            }
            while (true)
            {
                CodeExpression result = ContinueExpression(expr, allowcommer);
                if (result == expr)
                {
                    return result;
                }
                expr = result;
            }
        }
        
        #endregion


        /// <summary>
        /// Fills the body of a loop, if or else. With braces, a nested parser fills the block up to
        /// its '}'. Without them, one statement is parsed on this instance and added, so 'if (x)
        /// y();' gets a one-statement block.
        /// </summary>
        private void ParseToBlock(CodeBlock block)
        {
            if (block == null) {
                throw new ArgumentNullException("block");
            }
            SkipBlanks();
            if (reader.PeekToken().Type == CodeTokenType.BlockStart) {
                reader.ReadToken();
                (new CodeParser(reader, root, body, block.Statements, owner)).ParseBlock();
                ReadAndCheckToken(CodeTokenType.BlockEnd);
            } else {
                block.Statements.Add(ParseStatement());
            }
        }

        /// <summary>
        /// Reads a comma-separated list of arguments, parameters or array items and stops before
        /// the closing token, which the caller checks. The first item is optional, so '()' gives an
        /// empty list; each item after a comma is required, so 'f(a,)' throws. Items exclude
        /// top-level commas, so every comma seen here is a separator.
        /// </summary>
        private CodeExpressionCollection ParseCommaSplitedCollection()
        {
            CodeExpressionCollection list = new CodeExpressionCollection();
            SkipBlanks();
            CodeExpression expr = ParseFullExpression(false, false);
            if (expr != null)
            {
                list.Add(expr);
                while (true)
                {
                    SkipBlanks();
                    CodeToken token = reader.PeekToken(true);
                    if (token.Type != CodeTokenType.Comma)
                    {
                        break;
                    }
                    else
                    {
                        reader.ReadToken(true);
                        SkipBlanks();
                        expr = ParseFullExpression(true, false);
                        list.Add(expr);
                    }
                }

            }

            return list;
        }

        
        /// <summary>
        /// Handles 'function name(params) { body }'. The name is optional and may be dotted: for
        /// 'function a.b.c()' the loop builds MemberAccess(MemberAccess(a, b), c). Any token other
        /// than '.' or '(' after the name makes ReadAndCheckToken throw. Parameters are read as
        /// ordinary expressions.
        /// </summary>
        private CodeFunctionExpression ParseFunctionExpression()
        {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "function"));
            

            CodeFunctionExpression function = new CodeFunctionExpression(root, body);

            SkipBlanks();
            if (reader.PeekToken().Type!=CodeTokenType.QuoteStart) {
                CodeExpression name = ParseLazyExpression(false);
                SkipBlanks();
                while (reader.PeekToken().Type != CodeTokenType.QuoteStart) {
                    ReadAndCheckToken(CodeTokenType.Dot);
                    name = new CodeMemberAccessExpression(name, ParseLazyExpression(true));
                }
                function.Name = name;
            }

            ReadAndCheckToken(CodeTokenType.QuoteStart);
            function.Arguments = ParseCommaSplitedCollection();
            ReadAndCheckToken(CodeTokenType.QuoteEnd);

            // The body gets its own parser whose body and owner are the new function, so blocks
            // and functions nested in it are created against function.Body.
            ReadAndCheckToken(CodeTokenType.BlockStart);
            CodeParser subparser = new CodeParser(reader, root, function.Body, function.Body.Statements, function);
            subparser.ParseBlock();
            ReadAndCheckToken(CodeTokenType.BlockEnd);


            return function;
        }

        /// <summary>
        /// '[1, 2]' becomes an array of two items, and '[]' an empty one.
        /// </summary>
        private CodeExpression ParseBracketArrayExpression()
        {
            ReadAndCheckToken(CodeTokenType.BracketStart);

            CodeBracketArrayExpression array = new CodeBracketArrayExpression(ParseCommaSplitedCollection());

            ReadAndCheckToken(CodeTokenType.BracketEnd);

            return array;
        }


        /// <summary>
        /// Reads an object literal '{k: v, ...}'. Each key is a single primary, so identifiers,
        /// strings and numbers all work as keys, and each value is a full expression with commas
        /// disallowed. '{}' gives no items. The comma rule ends any continuation that meets a
        /// comma, so the loop sees each comma and reads the next key.
        /// </summary>
        private CodeExpression ParseBlockObjectExpression() {


            ReadAndCheckToken(CodeTokenType.BlockStart);

            CodeBlockObjectExpression obj = new CodeBlockObjectExpression();
            CodeExpression expr=ParseLazyExpression(false);
            if (expr != null) {
                PushSkipExceptionToken(new CodeToken(CodeTokenType.Comma), true);
                try {
                    while (true) {
                        ReadAndCheckToken(CodeTokenType.Colon);
                        CodeBlockObjectItemExpression statement = new CodeBlockObjectItemExpression();
                        statement.LeftExpression = expr;
                        statement.RightExpression = ParseFullExpression(true, false);
                        obj.Arguments.Add(statement);

                        // Without a comma the closing '}' must come next. A trailing comma, as in
                        // '{a: 1,}', makes the next key required and so throws.
                        if (reader.PeekToken(true).Type != CodeTokenType.Comma) {
                            break;
                        }
                        reader.ReadToken(true);
                        expr = ParseLazyExpression(true);
                    }
                } finally {
                    // The rule is popped before the closing brace is checked, whether the loop
                    // ended normally or threw.
                    PopSkipExceptionToken();
                }

            }

            ReadAndCheckToken(CodeTokenType.BlockEnd);

            return obj;



        }



        /// <summary>
        /// Reads '(...)' and then decides by the next token. A following '=&gt;' makes the list the
        /// parameters of an arrow function, so '(a, b) =&gt; a' works. Otherwise the items are
        /// folded left into comma expressions, (a, b, c) giving Comma(Comma(a, b), c), and wrapped
        /// in a CodeQuoteExpression.
        /// </summary>
        private CodeExpression ParseQuoteExpression()
        {
            ReadAndCheckToken(CodeTokenType.QuoteStart);
            
            CodeExpressionCollection list=ParseCommaSplitedCollection();


            ReadAndCheckToken(CodeTokenType.QuoteEnd);
          
            // Line breaks and comments between ')' and '=>' are skipped before the check.
            SkipBlanks(true);
            if (reader.PeekToken(true) == new CodeToken(CodeTokenType.Operator, "=>")) {
                return ParseArrowFunctionExpression(list);
            }
            
            
            CodeExpression expr = null;
            // With an empty list the loop adds nothing, so '()' without an arrow leaves the inner
            // expression null.
            for (int i = 0; i < list.Count; i++)
            {
                if (expr == null)
                {
                    expr = (CodeExpression)list[i];
                }
                else
                {
                    expr = new CodeCommaExpression(expr, (CodeExpression)list[i]);
                }
            }

            CodeQuoteExpression quote = new CodeQuoteExpression(expr);

            return quote;


        }



        /// <summary>
        /// Arrow function with one unparenthesised parameter, as in 'x =&gt; x + 1'.
        /// </summary>
        private CodeFunctionExpression ParseArrowFunctionExpression(CodeExpression parameter) {
            CodeExpressionCollection list = new CodeExpressionCollection();
            list.Add(parameter);
            return ParseArrowFunctionExpression(list);
        }
        /// <summary>
        /// Consumes '=&gt;' and reads the body. A braced body is parsed by its own parser owned by
        /// the function.
        /// </summary>
        private CodeFunctionExpression ParseArrowFunctionExpression(CodeExpressionCollection args) {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Operator, "=>"));

            CodeFunctionExpression function = new CodeFunctionExpression(root, body);
            function.Arguments = args;

            SkipBlanks();
            if (reader.PeekToken().Type == CodeTokenType.BlockStart) {
                ReadAndCheckToken(CodeTokenType.BlockStart);
                CodeParser subparser = new CodeParser(reader, root, function.Body, function.Body.Statements, function);
                subparser.ParseBlock();
                ReadAndCheckToken(CodeTokenType.BlockEnd);
            } else {
                // An expression body is stored as a single 'return ' statement, so 'x => x + 1'
                // gets the same shape as a function whose body returns x + 1.
                CodeSimpleStatement statement = new CodeSimpleStatement("return ", ParseFullExpression(true, false), null);
                function.Body.Statements.Add(statement);
            }

            return function;

        }

        /// <summary>
        /// Builds 'test ? a : b'. Both branches disallow top-level commas. The false branch is
        /// parsed last and takes any further '?', so 'a ? b : c ? d : e' nests in the false branch.
        /// </summary>
        private CodeExpression ParseQuestionExpression(CodeExpression leftexp) {
            ReadAndCheckToken(CodeTokenType.Question);

            CodeQuestionExpression expression = new CodeQuestionExpression();
            expression.QuestionExpression = leftexp;
            expression.TrueExpression = ParseFullExpression(true,false);
            ReadAndCheckToken(CodeTokenType.Colon);
            expression.FalseExpression = ParseFullExpression(true,false);
            return expression;
        }

        /// <summary>
        /// Reads the label name and the ':' after it. The statement that follows the label is
        /// parsed separately as the next statement.
        /// </summary>
        private CodeStatement ParseLabelStatement() {
            string name = reader.ReadToken().Value;
            // The colon was already confirmed by the caller's lookahead.
            reader.ReadToken(true);
            return new CodeLabelStatement(name);
        }
        /// <summary>
        /// Reads 'var a = 1, b, c = x'. Each declarator name must come out as a plain identifier.
        /// While the comma rule is on the stack, any continuation that meets a comma stops, so the
        /// loop here sees every comma and reads the next name. Example: 'var a = 1, b' yields two
        /// variables, a with init 1 and b without one.
        /// </summary>
        private CodeStatement ParseVarStatement()
        {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "var"));
            
            CodeVariableDeclarationStatement declaration = new CodeVariableDeclarationStatement();

            PushSkipExceptionToken(new CodeToken(CodeTokenType.Comma), true);
            try {
                CodeExpression expr = ParseLazyExpression(true);
                while (true) {
                    if (!(expr is CodeIdentityExpression)) {
                        throw new Exception("varname is not CodeIdentityExpression");
                    }
                    CodeVariableDeclarationExpression variable = new CodeVariableDeclarationExpression();
                    variable.VariableName = (CodeIdentityExpression)expr;
                    SkipBlanks();
                    // Only '=' starts an initialiser. Any other token after the name ends the
                    // declarator, as 'in' does in a for-in head.
                    if (reader.PeekToken(true) == new CodeToken(CodeTokenType.Operator, "=")) {
                        reader.ReadToken(true);
                        variable.InitExpression = ParseFullExpression(true, false);
                    }
                    declaration.Variables.Add(variable);
                    if (reader.PeekToken(true).Type != CodeTokenType.Comma) {
                        break;
                    }
                    reader.ReadToken(true);
                    expr = ParseLazyExpression(true);
                }

            } finally {
                PopSkipExceptionToken();
            }
            

            return declaration;
        }

        /// <summary>
        /// The condition allows top-level commas, and the body comes next. An else branch is
        /// optional, and its ParseToBlock parses 'else if' as a nested if statement inside the else
        /// block.
        /// </summary>
        private CodeStatement ParseIfStatement()
        {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "if"));
            ReadAndCheckToken(CodeTokenType.QuoteStart);
            CodeIfElseStatement statement = new CodeIfElseStatement();
            statement.TrueBlock = new CodeBlock(body);
            statement.Condition=ParseFullExpression();
            ReadAndCheckToken(CodeTokenType.QuoteEnd);

            ParseToBlock(statement.TrueBlock);

            // Blank lines and comments between the body and else are skipped, so an else on a
            // later line still attaches.
            SkipBlanks();
            if (reader.PeekToken() == new CodeToken(CodeTokenType.Keyword, "else"))
            {
                reader.ReadToken();

                statement.ElseBlock = new CodeBlock(body);
                ParseToBlock(statement.ElseBlock);
                
            }
            return statement;
        }

        /// <summary>
        /// Reads a for head and returns either a CodeForStatement or a CodeForInStatement. The
        /// initialiser is read with InternalParseStatement rather than ParseStatement, so the ';'
        /// or 'in' after it stays unread, and the token read afterwards decides the form.
        /// </summary>
        private CodeStatement ParseForStatement() {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "for"));
            ReadAndCheckToken(CodeTokenType.QuoteStart);

            CodeStatement initial = null;
            SkipBlanks();
            if (reader.PeekToken().Type != CodeTokenType.Semicolon) {
                // The 'in' rule makes the initialiser stop before 'in'. In 'for (k in obj)' the
                // expression k would otherwise become the binary expression k in obj.
                PushSkipExceptionToken(new CodeToken(CodeTokenType.Keyword, "in"), true);
                initial = InternalParseStatement();
                PopSkipExceptionToken();

                // Only an expression or a var declaration may appear here, so 'for (if ...' fails.
                if (!(initial is CodeExpressionStatement) && !(initial is CodeVariableDeclarationStatement)) {
                    throw new Exception("Unexpected Statement : " + initial.GetType().Name);
                }
            }

            SkipBlanks();
            CodeToken token = CodeToken.None;
            token = reader.ReadToken();
            // Classic form. Condition and step are both optional: 'for (;;)' gets null for each,
            // since ParseFullExpression(false) returns null on ';' and on ')'.
            if (token.Type == CodeTokenType.Semicolon) {
                CodeForStatement forstatement = new CodeForStatement();
                forstatement.Initialize = initial;
                forstatement.Condition = ParseFullExpression(false);
                ReadAndCheckToken(CodeTokenType.Semicolon);
                forstatement.Finally = ParseFullExpression(false);
                ReadAndCheckToken(CodeTokenType.QuoteEnd);
                forstatement.Block = new CodeBlock(body);
                ParseToBlock(forstatement.Block);
                return forstatement;
            } else if (token == new CodeToken(CodeTokenType.Keyword, "in")) {
                CodeForInStatement forInstatement = new CodeForInStatement();
                forInstatement.Statement = initial;
                forInstatement.Expression = ParseFullExpression(true, false);
                ReadAndCheckToken(CodeTokenType.QuoteEnd);
                forInstatement.Block = new CodeBlock(body);
                ParseToBlock(forInstatement.Block);
                return forInstatement;
            }
            // Any other token here is an error, such as the ')' in 'for (a)'.
            throw new Exception("Unexpected Token " + token);
        }

        /// <summary>
        /// Reads 'with (expr)' and then a body through ParseToBlock.
        /// </summary>
        private CodeStatement ParseWithStatement()
        {

            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "with"));
            ReadAndCheckToken(CodeTokenType.QuoteStart);

            CodeWithStatement statement = new CodeWithStatement();
            statement.Expression = ParseFullExpression();
            
            ReadAndCheckToken(CodeTokenType.QuoteEnd);

            statement.Block = new CodeBlock(body);
            ParseToBlock(statement.Block);

            return statement;
                
        }
            

        /// <summary>
        /// The braces after the condition are required. The switch body is filled by a nested
        /// parser whose owner is the switch and whose target is statement.Cases, so each case or
        /// default keyword at that level goes to ParseCaseStatement.
        /// </summary>
        private CodeStatement ParseSwitchStatement()
        {

            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "switch"));
            ReadAndCheckToken(CodeTokenType.QuoteStart);

            CodeSwitchStatement statement = new CodeSwitchStatement();
            
            statement.Condition = ParseFullExpression();

            ReadAndCheckToken(CodeTokenType.QuoteEnd);

            ReadAndCheckToken(CodeTokenType.BlockStart);

            CodeParser parser = new CodeParser(reader, root, body, statement.Cases, statement);
            parser.ParseBlock();

            ReadAndCheckToken(CodeTokenType.BlockEnd);

            return statement;

        }


        /// <summary>
        /// Reads 'case expr:' or 'default:', and only case sets a Condition. The condition excludes
        /// top-level commas and ends at the ':', because ContinueExpression stops on a colon.
        /// </summary>
        private CodeStatement ParseCaseStatement()
        {
            SkipBlanks();
            CodeToken token = reader.ReadToken();
            if (token.Type != CodeTokenType.Keyword)
            {
                throw new Exception("Unexpected Token : " + token);
            }
            if (token.Value != "case" && token.Value != "default")
            {
                throw new Exception("Unexpected Token : " + token);
            }

            CodeCaseStatement statement = new CodeCaseStatement();

            statement.Block = new CodeBlock(body);

            if (token.Value == "case")
            {
                statement.Condition = ParseFullExpression(true,false);
            }
            this.ReadAndCheckToken(CodeTokenType.Colon);

            // This parser is owned by the case, so it stops at the next case or default, left
            // unread for the switch parser, or at the switch's '}'.
            CodeParser parser = new CodeParser(reader, root, body, statement.Block.Statements, statement);
            parser.ParseBlock();

            return statement;

        }

        /// <summary>
        /// Condition in parentheses, then a body through ParseToBlock.
        /// </summary>
        private CodeStatement ParseWhileStatement()
        {

            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "while"));
            CodeWhileStatement statement = new CodeWhileStatement();
   
            statement.Block = new CodeBlock(body);

            ReadAndCheckToken(CodeTokenType.QuoteStart);
            statement.Condition = ParseFullExpression();
            ReadAndCheckToken(CodeTokenType.QuoteEnd);

            ParseToBlock(statement.Block);

            return statement;
                
        }

        /// <summary>
        /// Body first, then 'while (cond)'. The trailing ';' is optional and is consumed here when
        /// present.
        /// </summary>
        private CodeStatement ParseDoWhileStatement()
        {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "do"));
            CodeDoWhileStatement statement = new CodeDoWhileStatement();
            statement.Block = new CodeBlock(body);
            ParseToBlock(statement.Block);
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "while"));

            ReadAndCheckToken(CodeTokenType.QuoteStart);
            statement.Condition = ParseFullExpression();
            ReadAndCheckToken(CodeTokenType.QuoteEnd);
            SkipBlanks();
            if (reader.PeekToken().Type == CodeTokenType.Semicolon) {
                reader.ReadToken();
            }
            return statement;
        }


        /// <summary>
        /// The try block must be braced. catch and finally are each optional and checked in that
        /// order; their blocks are braced too and filled by nested parsers owned by the try
        /// statement.
        /// </summary>
        private CodeStatement ParseTryStatement() {
            ReadAndCheckToken(new CodeToken(CodeTokenType.Keyword, "try"));
            CodeTryStatement statement = new CodeTryStatement();
            statement.TryBlock = new CodeBlock(body);
            ReadAndCheckToken(CodeTokenType.BlockStart);
            CodeParser subparser = new CodeParser(reader, root, body, statement.TryBlock.Statements, statement);
            subparser.ParseBlock();
            ReadAndCheckToken(CodeTokenType.BlockEnd);

            SkipBlanks();
            if (reader.PeekToken() == new CodeToken(CodeTokenType.Keyword, "catch")) {
                reader.ReadToken();
                ReadAndCheckToken(CodeTokenType.QuoteStart);
                // The catch parameter is read as an ordinary expression with top-level commas
                // disallowed.
                statement.CatchExpression = ParseFullExpression(true, false);
                ReadAndCheckToken(CodeTokenType.QuoteEnd);
                statement.CatchBlock = new CodeBlock(body);
                ReadAndCheckToken(CodeTokenType.BlockStart);
                subparser = new CodeParser(reader, root, body, statement.CatchBlock.Statements, statement);
                subparser.ParseBlock();
                ReadAndCheckToken(CodeTokenType.BlockEnd);
            }

            // Blanks are skipped before each clause keyword, so catch and finally may start on
            // later lines.
            SkipBlanks();
            if (reader.PeekToken() == new CodeToken(CodeTokenType.Keyword, "finally")) {
                reader.ReadToken();
                statement.FinallyBlock = new CodeBlock(body);
                ReadAndCheckToken(CodeTokenType.BlockStart);
                subparser = new CodeParser(reader, root, body, statement.FinallyBlock.Statements, statement);
                subparser.ParseBlock();
                ReadAndCheckToken(CodeTokenType.BlockEnd);
            }
            return statement;
        }


	}
}
