/*
 * Parses JavaScript source, writes it back through CodeWriter and compares the text. The tests
 * cover compact and line output, automatic semicolon rules, directive prologues, template
 * rewriting, parse error messages and encoded scripts. A final test runs the source under Node and
 * compares its output with that of both written forms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using JScriptCodeDom;
using Xunit;

namespace JScriptCodeDom.Tests
{
    public class ParseWriteTests
    {
        /// <summary>
        /// ShouldWriteLine selects line mode with indentation; false puts everything on one line.
        /// </summary>
        private static string Write(string code, bool lines)
        {
            CodeWriter writer = new CodeWriter();
            writer.ShouldWriteLine = lines;
            CodeParser.Parse(code, "test.js", 0, false).WriteCode(writer);
            return writer.ToString();
        }

        /// <summary>
        /// Compact output keeps array holes and puts braces around every if and else body. It also
        /// turns template literals into concat calls, turns object methods into key:function pairs
        /// and brackets arrow parameters.
        /// </summary>
        [Theory]
        [InlineData("var a = 1, b = [1, , 3];", "var a=1,b=[1,,3];")]
        [InlineData("if (a) b(); else c();", "if(a){b();}else {c();};")]
        [InlineData("var s = `x${a}y`;", "var s=(\"x\".concat(a,\"y\"));")]
        [InlineData("var o = {m(q) {return q}};", "var o={m:function(q){return q;}};")]
        [InlineData("const f = x => x * x;", "const f=(x)=>x*x;")]
        public void ParseAndWriteCompact(string source, string expected)
        {
            Assert.Equal(expected, Write(source, false));
        }

        [Fact]
        public void WriterKeepsTokensApartWhereTheyWouldJoin()
        {
            // A space survives only where joining would change the tokens: a- -b would become
            // a--b, a++ +b would become a+++b, and typeof x would become one name. After a quote,
            // in needs no space.
            Assert.Equal("r=a- -b+ +c,typeof x,'k'in y,a++ +b;", Write("r = a - -b + +c, typeof x, 'k' in y, a++ + b;", false));
        }

        [Fact]
        public void ReturnBeforeLineBreakDoesNotTakeTheNextLine()
        {
            // A line break after return ends the statement, so g() becomes a separate statement
            // after an empty return.
            Assert.Equal("function f(){return;g();};", Write("function f() { return\ng() }", false));
        }

        [Fact]
        public void UpdateOperatorOnNextLineStartsTheNextStatement()
        {
            // An ++ or -- after a line break belongs to the next statement, and a line comment
            // before the break counts the same.
            Assert.Equal("x=a;++x;", Write("x = a\n++x", false));
            Assert.Equal("x=o.b;--x;", Write("x = o.b // c\n--x", false));
        }

        [Fact]
        public void DirectivePrologueKeepsItsSourceSpelling()
        {
            // Strings in the directive prologue keep their escapes. A string inside a nested
            // block, or after that block, is not a directive, so its escapes are cooked.
            string source = "'use\\x20strict';\nfunction f() { 'use\\x20strict'; { 'a\\x20b' } 'c\\x20d' }";
            Assert.Equal("'use\\x20strict';function f(){'use\\x20strict';{'a b';};'c d';};", Write(source, false));
        }

        [Fact]
        public void LineModePutsStatementsOnLinesAndIndentsBlocks()
        {
            // Line mode indents four spaces per block level and ends each statement with a
            // newline.
            string expected = "if(a){\n    b();\n    while(c){\n        d();\n    };\n}else {\n    e();\n};\nf();\n";
            Assert.Equal(expected, Write("if (a) { b(); while (c) d() } else e(); f()", true));
        }

        [Fact]
        public void TaggedTemplateHelperGoesAfterDirectivePrologue()
        {
            string written = Write("'use strict';\n\"second\";\nt`a${1}b`;", false);
            // The _$jsoTT helper goes after both directives so the prologue stays intact. The tag
            // then receives the helper's result followed by the substitution values.
            Assert.StartsWith("'use strict';\"second\";var _$jsoTT=(function(){", written);
            Assert.EndsWith("})();t(_$jsoTT(1,Object.defineProperty([\"a\",\"b\"],\"raw\",{value:[\"a\",\"b\"]})),1);", written);
        }

        [Fact]
        public void CommaInTemplateKeepsEveryPart()
        {
            // A comma expression inside ${} is wrapped in parentheses so it stays one argument.
            Assert.Equal("x=(\"a\".concat((b(),c)));", Write("x = `a${b(), c}`", false));
            Assert.EndsWith("t(_$jsoTT(1,Object.defineProperty([\"\",\"\"],\"raw\",{value:[\"\",\"\"]})),(b(),c));", Write("t`${b(), c}`", false));
        }

        [Fact]
        public void ParseErrorNamesLineCharAndContext()
        {
            var e = Assert.Throws<CodeParseException>(() => CodeParser.Parse("var x = {a: 1,,};\nlet y;", "bad.js", 0, false));
            // Columns count from 1, so Char 15 is the second comma, and the context marks the spot
            // with >>>[HERE]<<<.
            Assert.Contains("Line 1, Char 15", e.Message);
            Assert.Contains("Context: var x = {a: 1,,>>>[HERE]<<<};", e.Message);
            Assert.Equal("bad.js", e.FileName);
            Assert.Equal(15, e.Column);
        }

        [Fact]
        public void ParseErrorAtLineBreakNamesTheLineItEnds()
        {
            var e = Assert.Throws<CodeParseException>(() => CodeParser.Parse("var a = 1;\nfoo(]\n", null, 0, false));
            // The trailing space keeps Char 5 from matching a longer number such as Char 50.
            Assert.Contains("Line 2, Char 5 ", e.Message);
            Assert.Equal(5, e.Column);
        }

        [Fact]
        public void ParseErrorAtEndOfInput()
        {
            var e = Assert.Throws<CodeParseException>(() => CodeParser.Parse("function f( {", null, 0, false));
            Assert.Contains(" at END ", e.Message);
        }

        [Fact]
        public void EncodedScriptParsesToItsDecodedCode()
        {
            string encoded = "<script>" + ScriptEncoder.Encode("var n = 6 * 7;\nlog(n);") + "</script>";
            Assert.DoesNotContain("log", encoded);
            // Substring drops the 8 characters of <script> and the 9 of </script>. Parse reads the
            // encoded text directly, while Decode replaces only the encoded part and keeps the
            // tags.
            Assert.Equal("var n=6*7;log(n);", CodeParser.Parse(encoded.Substring(8, encoded.Length - 17)).ToString());
            Assert.Equal("<script>var n = 6 * 7;\nlog(n);</script>", CodeReader.ScriptingDecoder.Decode(encoded));
        }

        [Fact]
        public void EncodedScriptWithWrongChecksumIsRefused()
        {
            string encoded = ScriptEncoder.Encode("var n = 1;");
            // The last 14 characters are the six-character checksum and the 8-character trailer
            // ==^#~@; the checksum is overwritten and the trailer kept.
            string broken = encoded.Substring(0, encoded.Length - 14) + "AAAAAA==^#~@";
            var e = Assert.Throws<Exception>(() => CodeReader.ScriptingDecoder.Decode(broken));
            Assert.Contains("checksum", e.Message);
        }

        [Fact]
        public void WrittenSampleRunsUnderNodeAsItsSource()
        {
            string dir = AppContext.BaseDirectory;
            // Climbs parent directories from the test output folder until one holds
            // example/sample.js.
            while (!File.Exists(Path.Combine(dir, "example", "sample.js")))
                dir = Path.GetDirectoryName(dir);
            string source = File.ReadAllText(Path.Combine(dir, "example", "sample.js"));
            string expected = RunNode(source);
            Assert.Contains("async 42", expected);
            Assert.Equal(expected, RunNode(Write(source, false)));
            Assert.Equal(expected, RunNode(Write(source, true)));
        }

        private static string RunNode(string script)
        {
            var info = new ProcessStartInfo("node")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8
            };
            using (Process node = Process.Start(info))
            {
                // Closing standard input tells node the script is complete. Output is read before
                // WaitForExit so a full pipe cannot block the child.
                node.StandardInput.Write(script);
                node.StandardInput.Close();
                string output = node.StandardOutput.ReadToEnd();
                node.WaitForExit();
                Assert.Equal(0, node.ExitCode);
                return output;
            }
        }
    }
}
