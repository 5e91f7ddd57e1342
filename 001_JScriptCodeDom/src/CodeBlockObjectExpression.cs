/*
 * Writes a list of argument expressions inside braces, separated by commas. The child slots map
 * one to one onto Arguments, so replacing a child replaces the argument at that position.
 */
namespace JScriptCodeDom
{
    public class CodeBlockObjectExpression : CodeExpression
    {
        /// <summary>
        /// Argument expressions
        /// </summary>
        public CodeExpressionCollection Arguments = new CodeExpressionCollection();

        #region Child Helper Methods

        public override int ChildCount { get { return Arguments.Count; } }

        protected override CodeObject GetChildInternal(int index)
        {
            return Arguments[index];
        }

        public override void SetChildInternal(int index,CodeObject codeObj)
        {
            Arguments[index] = codeObj;
        }

        #endregion

        public override void WriteCode
        (
            CodeWriter writer
        )
        {
            writer.Write("{");
            for (int i = 0; i < Arguments.Count; i++)
            {
                // The comma goes before every argument except the first, so three arguments give
                // "{a,b,c}" and an empty list gives "{}".
                if (i != 0) writer.Write(",");
                Arguments[i].WriteCode(writer);
            }
            writer.Write("}");
        }
    }
}
