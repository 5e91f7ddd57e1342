namespace JScriptCodeDom
{
    public abstract class CodeExpression : CodeObject
    {
        /// <summary>
        /// Create a statement from an expression
        /// </summary>
        /// <returns>CodeExpressionStatement</returns>
        public CodeStatement CreateStatement()
        {
            // Wraps this expression itself, not a copy, so later edits show in the statement.
            return new CodeExpressionStatement(this);
        }
    }
}
