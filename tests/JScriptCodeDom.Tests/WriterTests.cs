/*
 * Tests that the writer escapes strings into JScript literals in each quoting form, and that
 * parsing then printing keeps each string's value.
 */
using JScriptCodeDom;
using Xunit;

namespace JScriptCodeDom.Tests
{
    public class WriterTests
    {
        [Fact]
        public void EncodeJScriptStringEscapesWhatAStringCannotHold()
        {
            // With a double-quote delimiter the single quote stays bare, while control characters
            // and U+2028/U+2029 are escaped.
            Assert.Equal("\"a\\\"b'\\\\c\\n\\r\\t\\b\\f\\v\\x01\\u2028\\u2029\"",
                CodeWriter.EncodeJScriptString("a\"b'\\c\n\r\t\b\f\v\u0001\u2028\u2029", '"'));
            Assert.Equal("'it\\'s \"q\"'", CodeWriter.EncodeJScriptString("it's \"q\"", '\''));
        }

        [Fact]
        public void StringExpressionWritesEachForm()
        {
            var writer = new CodeWriter();
            writer.WriteStringExpression("a\n", '\'', true);
            writer.WriteStringExpression("a\n", '\'', false);
            // The raw form wraps the text in quotes without escaping it.
            writer.WriteStringExpressionRaw("a\\n", '"');
            Assert.Equal("'\\u0061\\u000a''a\\n'\"a\\n\"", writer.ToString());
        }

        [Fact]
        public void StringWithEscapesIsWrittenToTheSameValue()
        {
            // The printer re-encodes values rather than copying source escapes: \0 becomes \x00
            // and \x41 becomes A.
            Assert.Equal("x=['a\\'\"',\"\\u2028\\x00\",'A'];",
                CodeParser.Parse("x = ['a\\'\"', \"\\u2028\\0\", '\\x41']").ToString());
        }
    }
}
