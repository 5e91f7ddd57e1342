/*
 * Array-literal node: a null argument collection is replaced by an empty one so counting and
 * writing never meet null, children are the elements by index, and output is the elements joined
 * by commas in brackets.
 */
namespace JScriptCodeDom
{
    public class CodeBracketArrayExpression : CodeExpression
    {
        public CodeExpressionCollection Arguments;

        public CodeBracketArrayExpression(CodeExpressionCollection args)
        {
            if (args == null)
                Arguments = new CodeExpressionCollection();
            else
                Arguments = args;
        }

        public override int ChildCount
        {
            get { return Arguments.Count; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            return Arguments[index];
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            Arguments[index] = codeObj;
        }

        public override void WriteCode(CodeWriter writer)
        {
            writer.Write("[");
            for (int i = 0; i < Arguments.Count; i++)
            {
                if (i != 0)
                    writer.Write(",");
                Arguments[i].WriteCode(writer);
            }
            // 末尾为空项时要补一个逗号，否则会少一个元素
            if (Arguments.Count > 0 && Arguments[Arguments.Count - 1] is CodeEmptyItemExpression)
                writer.Write(",");
            writer.Write("]");
        }
    }
}
