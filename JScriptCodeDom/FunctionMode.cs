namespace JScriptCodeDom
{
    /// <summary>
    /// How a CodeFunctionExpression is written: a plain function, a class or object member, or an
    /// arrow function with a block or a single returned expression.
    /// </summary>
    public enum FunctionMode
    {
        None,
        ClassInstance,
        ClassStatic,
        ClassInstanceGetSet,
        ClassStaticGetSet,
        ObjectGetSet,
        LambdaBlock,
        LambdaReturn
    }
}
