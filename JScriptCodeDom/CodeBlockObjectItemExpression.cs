/*
 * Holds one object-literal member as a key expression and a value expression and writes it back as
 * source text. The form is chosen in a fixed order: PropertyMode first, then MethodShorthand, then
 * the plain key with an optional value.
 */
namespace JScriptCodeDom
{
    /// <summary>
    /// One item of an object literal: "key:value", a shorthand "key", an accessor "get key(){}" or a
    /// shorthand method, which writes its own name.
    /// </summary>
    public class CodeBlockObjectItemExpression : CodeExpression
    {
        public CodeExpression LeftExpression;
        public CodeExpression RightExpression;
        public string PropertyMode;
        public bool MethodShorthand;

        /// <summary>
        /// There are always two children, key then value; the value child is null for a shorthand
        /// key.
        /// </summary>
        public override int ChildCount
        {
            get { return 2; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
                return LeftExpression;
            return RightExpression;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0)
                LeftExpression = (CodeExpression)codeObj;
            else
                RightExpression = (CodeExpression)codeObj;
        }

        public override void WriteCode(CodeWriter writer)
        {
            // For an accessor the key is written after the mode word, and the value writes its
            // argument list and body. A CodeFunctionExpression in ObjectGetSet mode writes no
            // keyword or name, so together they give get key(){...}.
            if (PropertyMode != null)
            {
                writer.Write(PropertyMode + " ");
                LeftExpression.WriteCode(writer);
                RightExpression.WriteCode(writer);
                return;
            }
            if (MethodShorthand)
            {
                RightExpression.WriteCode(writer);
                return;
            }
            LeftExpression.WriteCode(writer);
            // A null value means a shorthand {key}, so no colon is written.
            if (RightExpression != null)
            {
                writer.Write(":");
                RightExpression.WriteCode(writer);
            }
        }
    }
}
