/*
 * Abstract expression base that stores its operator as plain text.
 */
namespace JScriptCodeDom
{
    public abstract class CodeOperatorExpression : CodeExpression
    {
        public string Operator;
    }
}
