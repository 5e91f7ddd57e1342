/*
 * Comment nodes for the JavaScript tree. CodeComment stores raw comment text, including its
 * delimiters, and writes it verbatim. CodeHtmlCommentStatement wraps its text in HTML comment
 * markers, set apart by line breaks. Both are leaves: the child count is zero and any child access
 * throws ArgumentOutOfRangeException.
 */
using System;
namespace JScriptCodeDom
{
    public class CodeComment : CodeObject
    {
        private string _comment;

        /// <summary>
        /// Rejecting null here lets WriteCode call StartsWith on the text without a check.
        /// </summary>
        public CodeComment(string comment)
        {
            if (comment == null)
            {
                throw new System.ArgumentNullException("comment");
            }
            _comment = comment;
        }

        public string Comment
        {
            get
            {
                return _comment;
            }
        }

        public override void WriteCode(CodeWriter writer)
        {        
            writer.Write(_comment);
            // A // comment runs to the end of its line, so a line break is written after it to
            // keep the next emitted code out of the comment. Block comments get no break.
            if (_comment.StartsWith("//"))
            {
                writer.WriteLine();
            }
        }

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }
    }

    public class CodeHtmlCommentStatement : CodeStatement
    {
        private string _comment;
        public CodeHtmlCommentStatement(string comment)
        {
            _comment = comment;
        }
        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// In C#, a null text concatenates as empty, giving &lt;!----&gt;.
        /// </summary>
        protected override void WriteStatementCode(CodeWriter writer)
        {
            writer.WriteLine();
            writer.WriteLine("<!--" + _comment + "-->");
            writer.WriteLine();
        }
    }
}
