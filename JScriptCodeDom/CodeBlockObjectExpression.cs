/*
 * Object-literal node whose entries are the Arguments collection; child indexes map one to one
 * onto those entries, and WriteCode joins each entry's own output with commas inside braces.
 */
namespace JScriptCodeDom
{
    public class CodeBlockObjectExpression : CodeExpression
    {
        public CodeBlockObjectExpression()
        {
           
        }

        public CodeExpressionCollection Arguments = new CodeExpressionCollection();

        public bool HasGetSetProperties()
        {
            // Each entry is cast to CodeBlockObjectItemExpression, so any other node type in
            // Arguments throws here; an empty literal returns false.
            foreach (CodeBlockObjectItemExpression item in Arguments)
            {
                if (item.PropertyMode != null)
                    return true;
            }
            return false;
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
            writer.Write("{");
            for (int i = 0; i < Arguments.Count; i++)
            {
                // Commas go only between entries, so two entries give "{x,y}" with no trailing
                // comma.
                if (i != 0)
                    writer.Write(",");
                Arguments[i].WriteCode(writer);
            }
            writer.Write("}");
        }
    }
}
