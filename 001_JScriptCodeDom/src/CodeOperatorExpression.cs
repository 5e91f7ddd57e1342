namespace JScriptCodeDom
{
    /// <summary>
    /// Subclasses hold the symbol as text; it is not checked here.
    /// </summary>
    public abstract class CodeOperatorExpression : CodeExpression
    {
        /// <summary>
        /// Operator symbol
        /// </summary>
        public string Operator;
    }
}
