/*
 * Models a class as an expression with three children: a name, an optional base and a member body.
 * It writes the class back as source text. Children are reached by index through the shared child
 * accessors. WriteCode prints the header, then each member statement with its own trailing
 * semicolon suppressed, and adds the separators between members itself. GetUniqueName assigns a
 * generated name on first call and returns the same name after that.
 */
namespace JScriptCodeDom
{
    public class CodeClassExpression : CodeExpression
    {
        public CodeIdentityExpression Name;
        public CodeExpression BaseName;
        
        public CodeClassBody Body;

        public CodeClassExpression(CodeRoot root, CodeBody parent)
        {
            Body = new CodeClassBody(root, parent);
        }

        public override int ChildCount { get { return 3; } }

        /// <summary>
        /// Shared by all instances of this class, so the first name handed out is _$cl10001.
        /// </summary>
        private static int nextclsindex = 10000;

        private long _clsindex;
        private string _uniquename;

        public string GetUniqueName()
        {
            if (_uniquename == null)
            {
                _clsindex = ++nextclsindex;
                _uniquename = "_$cl" + _clsindex.ToString();
            }
            return _uniquename;
        }

        /// <summary>
        /// Indices outside 0 to 2 are ignored without error.
        /// </summary>
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0) Name = (CodeIdentityExpression)codeObj;
            if (index == 1) BaseName = (CodeExpression)codeObj;
            if (index == 2) Body = (CodeClassBody)codeObj;
        }
        /// <summary>
        /// Any index other than 0 or 1 yields Body.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0) return Name;
            if (index == 1) return BaseName;
            return Body;
        }

        public override void WriteCode(CodeWriter writer)
        {
            // Name must be set before writing, since its Name is read without a null check.
            writer.Write("class " + Name.Name);
            if (BaseName != null)
            {
                writer.Write(" extends ");
                BaseName.WriteCode(writer);
            }
            writer.Write("{");
            // Separators go only between members, so none follows the last one. For a field, then
            // a function-expression member, then a field, a semicolon is written only after the
            // first.
            int mc = Body.Statements.Count;
            for (int c = 0; c < mc; c++)
            {
                CodeStatement cs = (CodeStatement)Body.Statements[c];
                cs.SkipSemi = true;
                cs.WriteCode(writer);
                if (c + 1 < mc)
                {
                    CodeStatement s = cs;
                    CodeDecoratedStatement cds = cs as CodeDecoratedStatement;
                    if(cds != null)
                    {
                        s = cds.Statement;
                    }
                    CodeExpressionStatement ces = s as CodeExpressionStatement;
                    if (ces != null && ces.Expression is CodeFunctionExpression) { }
                    else if (s is CodeClassStaticBlockStatement) { }
                    else writer.Write(";");
                }
            }
            writer.Write("}");
        }


    }
}
