/*
 * Writes an operator and its single operand, putting the operator before the operand when IsPrefix
 * is set and after it otherwise, so -b and a++ come from the same class.
 */
namespace JScriptCodeDom
{
    /// <summary>
    /// A prefix or postfix operator; the optional-chain "?" is a postfix, so "a?" comes before ".b".
    /// </summary>
    public class CodeUnaryOperatorExpression : CodeOperatorExpression
    {
        public bool IsPrefix;
        public CodeExpression TargetExpression;

        public CodeUnaryOperatorExpression(string op, bool prefix, CodeExpression target)
        {
            Operator = op;
            IsPrefix = prefix;
            TargetExpression = target;
        }

        public override int ChildCount
        {
            get { return 1; }
        }

        /// <summary>
        /// The operand is the only child, and the index is not checked.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            return TargetExpression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            TargetExpression = (CodeExpression)codeObj;
        }

        public override void WriteCode(CodeWriter writer)
        {
            if (IsPrefix)
                writer.Write(Operator);
            TargetExpression.WriteCode(writer);
            if (!IsPrefix)
                writer.Write(Operator);
        }
    }
}
