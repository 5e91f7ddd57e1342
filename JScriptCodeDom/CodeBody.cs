/*
 * Scope containers for the tree. A body is a block that knows its root and collects variable
 * declarations, a function body also links to its function expression, and the root is the top
 * body with no parent.
 */
namespace JScriptCodeDom
{
    public class CodeBody:CodeBlock
    {
        public CodeRoot Root=null;
        public CodeStatementCollection Variables = new CodeStatementCollection();
        public CodeBody(CodeRoot root, CodeBody parent)
            : base(parent)
        {
            Root = root;
        }
    }
    public class CodeFunctionBody : CodeBody
    {
        public CodeFunctionExpression Function = null;
        public CodeFunctionBody(CodeRoot root, CodeBody parent) : base(root,parent) { }
    }
    public class CodeRoot : CodeBody
    {
        public CodeCommentCollection Comments = new CodeCommentCollection();
        public int TaggedTemplateSites;
        /// <summary>
        /// Passes null as both root and parent, so Root read on the root itself stays null.
        /// </summary>
        public CodeRoot() : base(null,null) 
        {
            BlockIndent = false; 
        }
        /// <summary>
        /// Always forwards to the two-argument overload with false.
        /// </summary>
        public override void WriteCode(CodeWriter writer)
        {
            WriteCode(writer, false);
        }
    }
}
