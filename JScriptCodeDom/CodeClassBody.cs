/*
 * Body of a class declaration, keeping a link to its statement.
 */
namespace JScriptCodeDom
{
    public class CodeClassBody : CodeBody
    {
        public CodeClassStatement Class;

        public CodeClassBody(CodeRoot root, CodeBody parent) : base(root, parent) { }
    }
}
