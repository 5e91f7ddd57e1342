/*
 * Models every kind of function in the tree and writes it in one of three shapes: an arrow
 * function, a class member, or a form with the function keyword. Object accessors write only their
 * arguments and body. The constructor links the new body back to this expression through
 * Body.Function.
 */
namespace JScriptCodeDom
{
    /// <summary>
    /// A function, method or arrow function. Children are FuncName, then each argument, then Body.
    /// </summary>
    public class CodeFunctionExpression : CodeExpression
    {
        public FunctionMode FunctionMode;
        public CodeExpression FuncName;
        public CodeExpressionCollection FuncArgs = new CodeExpressionCollection();
        public CodeFunctionBody Body;
        public bool LambdaMode;
        public bool IsGenerater;
        public bool Async;
        public bool Export;
        public bool IsColonMember;
        // "get" or "set"
        public string PropertyMode;
        // '*' marks a generator
        public char SpecalChar;

        public CodeFunctionExpression(CodeRoot root, CodeBody parent)
        {
            Body = new CodeFunctionBody(root, parent);
            Body.Function = this;
        }

        /// <summary>
        /// True for the four class member modes, static or instance, with or without get/set; these
        /// take the member path in WriteCode.
        /// </summary>
        public bool IsClassFunc()
        {
            return FunctionMode == FunctionMode.ClassInstance || FunctionMode == FunctionMode.ClassStatic ||
                FunctionMode == FunctionMode.ClassInstanceGetSet || FunctionMode == FunctionMode.ClassStaticGetSet;
        }

        public override int ChildCount
        {
            get { return FuncArgs.Count + 2; }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
                return FuncName;
            // Indexes 1 to FuncArgs.Count are arguments and anything higher is the body. For f(a =
            // 1) there are three children: 0 is the name, 1 the argument and 2 the body.
            if (index <= FuncArgs.Count)
                return FuncArgs[index - 1];
            return Body;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0)
                FuncName = (CodeExpression)codeObj;
            else if (index <= FuncArgs.Count)
                FuncArgs[index - 1] = codeObj;
            else
                Body = (CodeFunctionBody)codeObj;
        }

        private void WriteArguments(CodeWriter writer)
        {
            writer.Write("(");
            for (int i = 0; i < FuncArgs.Count; i++)
            {
                if (i != 0)
                    writer.Write(",");
                FuncArgs[i].WriteCode(writer);
            }
            writer.Write(")");
        }

        public override void WriteCode(CodeWriter writer)
        {
            // Either flag makes a generator, so the star is written in both the class branch and
            // the function branch.
            bool generator = IsGenerater || SpecalChar == '*';
            if (Export)
                writer.Write("export ");
            if (LambdaMode)
            {
                // A colon member writes its name and a colon before the arrow, as in key:(x)=>x.
                if (IsColonMember)
                {
                    FuncName.WriteCode(writer);
                    writer.Write(":");
                }
                if (Async)
                    writer.Write("async");
                WriteArguments(writer);
                writer.Write("=>");
                // LambdaReturn writes the first body statement's expression alone, so x => x * x
                // comes out as (x)=>x*x. That statement must be a CodeSimpleStatement or the cast
                // throws.
                if (FunctionMode == FunctionMode.LambdaReturn)
                    ((CodeSimpleStatement)Body.Statements[0]).Expression.WriteCode(writer);
                else
                    Body.WriteCode(writer, true);
                return;
            }
            if (IsClassFunc())
            {
                if (FunctionMode == FunctionMode.ClassStatic || FunctionMode == FunctionMode.ClassStaticGetSet)
                    writer.Write("static ");
                if (Async)
                    writer.Write("async ");
                if (PropertyMode != null)
                    writer.Write(PropertyMode + " ");
                if (generator)
                    writer.Write("*");
                FuncName.WriteCode(writer);
            }
            else if (FunctionMode != FunctionMode.ObjectGetSet)
            {
                if (Async)
                    writer.Write("async ");
                writer.Write("function");
                if (generator)
                    writer.Write("*");
                // FuncName is null for an anonymous function, which gives function(...).
                if (FuncName != null)
                    FuncName.WriteCode(writer);
            }
            WriteArguments(writer);
            Body.WriteCode(writer, true);
        }
    }
}
