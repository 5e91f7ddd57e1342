/*
 * Comma-sequence node that keeps its operands in one flat list: the constructor stores the left
 * operand and passes the right one through Add, which splices in the operands of a nested comma
 * expression instead of nesting it.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeCommaExpression : CodeExpression
    {
        CodeExpressionCollection _colls = new CodeExpressionCollection();

        public CodeCommaExpression(CodeExpression left, CodeExpression right)
        {
            if (left == null)
                throw new ArgumentNullException("left");
            _colls.Add(left);
            this.Add(right);
        }

        public void Add(CodeExpression right)
        {
            if (right == null)
                throw new ArgumentNullException("right");
            // Only the right side is flattened: building with a and (b,c) gives three operands a,
            // b and c, while a comma expression passed as left stays a single nested operand.
            if (right is CodeCommaExpression)
            {
                foreach (CodeExpression q in ((CodeCommaExpression)right)._colls)
                {
                    _colls.Add(q);
                }
            }
            else
                _colls.Add(right);
        }

        public override void WriteCode(CodeWriter writer)
        {
            // No parentheses are written here; a parent that needs the sequence as one operand
            // must add them.
            for (int i = 0; i < _colls.Count; i++)
            {
                if (i > 0)
                    writer.Write(",");
                _colls[i].WriteCode(writer);
            }
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            _colls[index] = codeObj;
        }

        protected override CodeObject GetChildInternal(int index)
        {
            return _colls[index];
        }

        public override int ChildCount
        {
            get
            {
                return _colls.Count;
            }
        }
    }
}
