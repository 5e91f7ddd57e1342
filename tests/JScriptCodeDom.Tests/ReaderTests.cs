/*
 * Checks the tokenizer directly: regular expression versus division, template parts, saved
 * positions, contextual keywords, number and string cooking, and line numbering.
 */
using System.Collections.Generic;
using JScriptCodeDom;
using Xunit;

namespace JScriptCodeDom.Tests
{
    public class ReaderTests
    {
        [Fact]
        public void SlashIsRegExpOnlyWhereNoValueCameBefore()
        {
            // With false no value comes before, so the slash starts a regular expression. It runs
            // past the / inside [] and the escaped \/, takes the flags and stops before .x.
            Assert.Equal(new CodeToken(CodeTokenType.RegExp, "/a[/]\\//g"), new CodeReader("/a[/]\\//g.x").ReadToken(false));
            // With true a value came before, so the same text gives a division operator.
            Assert.Equal(new CodeToken(CodeTokenType.Operator, "/"), new CodeReader("/a/g").ReadToken(true));
            Assert.Equal(new CodeToken(CodeTokenType.Operator, "/="), new CodeReader("/ = 2").ReadToken(true));
            Assert.Equal("x=a/b/c;y=/b/.test(s);", CodeParser.Parse("x = a / b / c; y = /b/.test(s)").ToString());
        }

        [Fact]
        public void TemplateIsReadInParts()
        {
            var reader = new CodeReader("`x${a}y\\n${b}z`");
            // With stringTemplateReadPart set, a template yields begin, part and end tokens around
            // the expressions inside it.
            reader.stringTemplateReadPart = true;
            var tokens = new List<CodeToken>();
            for (int i = 0; i < 5; i++)
                tokens.Add(reader.ReadToken(false));
            Assert.Equal(new[]
            {
                new CodeToken(CodeTokenType.StringTemplateBegin, "x"),
                new CodeToken(CodeTokenType.Identity, "a"),
                new CodeToken(CodeTokenType.StringTemplatePart, "y\n"),
                new CodeToken(CodeTokenType.Identity, "b"),
                new CodeToken(CodeTokenType.StringTemplateEnd, "z")
            }, tokens);
            // Value is cooked to a real newline, while Raw keeps the escape as written.
            Assert.Equal("y\\n", tokens[2].Raw);
            Assert.Equal(CodeTokenType.None, reader.ReadToken(false).Type);
        }

        [Fact]
        public void PeekAndLoadPositionLeaveTheReaderWhereItWas()
        {
            var reader = new CodeReader("a `t${b}` c");
            reader.ReadToken(false);
            ReaderPosition saved = reader.SavePosition();
            Assert.Equal(CodeTokenType.StringTemplateBegin, reader.PeekToken(false).Type);
            Assert.Equal(CodeTokenType.StringTemplateBegin, reader.ReadToken(false).Type);
            reader.LoadPosition(saved);
            Assert.Equal(saved.Position, reader.Position);
            Assert.Equal(CodeTokenType.StringTemplateBegin, reader.ReadToken(false).Type);
        }

        [Fact]
        public void KeywordsThatMayBeNamesParseAsNames()
        {
            Assert.True(CodeReader.IsKeyword("of"));
            Assert.True(CodeReader.CanDoAsIdentity("of"));
            Assert.False(CodeReader.CanDoAsIdentity("for"));
            Assert.Equal("var of=1,get=2,async=3;f(of+get+async);", CodeParser.Parse("var of = 1, get = 2, async = 3; f(of + get + async)").ToString());
            Assert.Throws<CodeParseException>(() => CodeParser.Parse("var x = for;"));
        }

        [Fact]
        public void NumbersAndStringsAreCooked()
        {
            // Octal and binary literals become decimal, hex and BigInt keep their form, and
            // numeric separators are dropped.
            Assert.Equal("x=[0.5,15,5,0xFF,1000,10n];", CodeParser.Parse("x = [.5, 0o17, 0b101, 0xFF, 1_000, 10n]").ToString());
            CodeToken s = new CodeReader("'a\\x41\\u{1F600}\\101\\'b'").ReadToken(false);
            Assert.Equal("aA\U0001F600A'b", s.Value);
            Assert.Equal("a\\x41\\u{1F600}\\101\\'b", s.Raw);
        }

        [Fact]
        public void LineNumbersCountFromOne()
        {
            var reader = new CodeReader("a\nbc\nd");
            Assert.Equal(1, reader.GetLineNumber(0, 0));
            Assert.Equal(2, reader.GetLineNumber(0, 3));
            // The first argument is added to the line found: offset 5 is on the third line, so 10
            // + 3 = 13. An offset at the end of the text gives -1.
            Assert.Equal(13, reader.GetLineNumber(10, 5));
            Assert.Equal(-1, reader.GetLineNumber(0, 6));
        }
    }
}
