/*
 * Wraps a class expression as a statement, optionally prefixed with export. It assigns its own
 * unique name on first request and keeps it.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeClassStatement : CodeStatement
    {

        /// <summary>
        /// This counter is separate from the one in CodeClassExpression, so both start their names
        /// at _$cl10001.
        /// </summary>
        private static int nextclsindex = 10000;
        public CodeClassExpression Expression;

        public bool Export;

        private long _clsindex;
        private string _uniquename;
        public CodeClassStatement(CodeRoot root, CodeBody parent)
        {
            Expression = new CodeClassExpression(root, parent);
        }
        public CodeClassStatement(CodeClassExpression cls)
        {
            Expression = cls;
        }

        public override int ChildCount { get { return 1; } }
        public string GetUniqueName()
        {
            if (_uniquename == null)
            {
                _clsindex = ++nextclsindex;
                _uniquename = "_$cl" + _clsindex.ToString();
            }
            return _uniquename;
        }

        /// <summary>
        /// Only index 0 is accepted and any other throws NotSupportedException, whereas
        /// GetChildInternal returns Expression for every index.
        /// </summary>
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0) Expression = (CodeClassExpression)codeObj;
            else throw new NotSupportedException();
        }
        protected override CodeObject GetChildInternal(int index)
        {
            return Expression;
        }
        protected override void WriteStatementCode(CodeWriter writer)
        {
            // A null Expression writes nothing, not even the export keyword.
            if (Expression == null) return;
            if (Export) writer.Write("export ");
            Expression.WriteCode(writer);
        }
    }
}
