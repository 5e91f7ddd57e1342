/*
 * Identifier node that writes its name and reports its role by looking at its parent: member name,
 * reference, declared or catch variable, assignment target, or operand of typeof. When _iscrossref
 * is non-null, WriteCode turns the name into a "._" property access, keeps the bare name for a
 * catch variable and uses a special form when the name is called. It has no children.
 */
using System;

namespace JScriptCodeDom
{
    public class CodeIdentityExpression : CodeExpression
    {
        /// <summary>
        /// Only null versus non-null matters in this file; any non-null value switches WriteCode to
        /// the "._" forms.
        /// </summary>
        internal string _iscrossref = null;

        public CodeIdentityExpression(string name)
        {
            this.Name = name;
        }

        public bool IsExtracting;
        
        public string Name;

        public override void WriteCode(CodeWriter writer)
        {
            if (_iscrossref == null)
            {
                writer.Write(Name);
            }
            else
            {
                // A catch clause must bind a plain name, so "._" cannot be appended there.
                var parentTry = Parent as CodeTryStatement;
                // 暂时性 catch(ex) return ex 处理猜
                if (parentTry != null && parentTry.CatchExpression == this)
                {
                    writer.Write(Name);
                    return;
                }
                var call = Parent as CodeFunctionCallExpression;
                if (call != null && call.Expression == this)
                {
                    writer.Write("(1&&");
                    writer.Write(Name);
                    writer.Write("._");
                    writer.Write(")");
                    return;
                }
                writer.Write(Name);
                writer.Write("._");
            }
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            throw new ArgumentOutOfRangeException();
        }

        protected override CodeObject GetChildInternal(int index)
        {
            throw new ArgumentOutOfRangeException();
        }

        public override int ChildCount
        {
            get
            {
                return 0;
            }
        }

        public bool IsMemberName
        {
            get
            {
                // True only when this node is the name after the dot of a member access, so in a.b
                // only b qualifies.
                if (Parent is CodeMemberAccessExpression &&
                    ((CodeMemberAccessExpression)Parent).MemberIdentity == this)
                    return true;
                return false;
            }
        }

        public bool IsReference
        {
            get
            {
                // False only for the member name of a member access, the key of an object-literal
                // item and a catch variable; any other parent, or no parent, counts as a
                // reference, so in a.b the a is a reference.
                if (Parent is CodeMemberAccessExpression)
                {
                    if (((CodeMemberAccessExpression) Parent).MemberIdentity != this)
                        return true;
                }
                else if (Parent is CodeBlockObjectItemExpression)
                {
                    if (((CodeBlockObjectItemExpression) Parent).LeftExpression != this)
                        return true;
                }
                else if (Parent is CodeTryStatement)
                {
                    if (((CodeTryStatement)Parent).CatchExpression != this)
                        return true;
                }
                else
                    return true;
                return false;
            }
        }

        public bool IsVariable
        {
            get
            {
                if (IsCatchVariable)
                    return true;
                // True for a catch variable or the declared name of a variable declaration, not
                // for an identifier inside its initializer.
                if (Parent is CodeVariableDeclarationExpression) {
                    var cvd = (CodeVariableDeclarationExpression)Parent;
                    if (cvd.VariableName == this)
                        return true;
                }
                return false;
            }
        }

        public bool IsCatchVariable
        {
            get
            {
                var parentTry = Parent as CodeTryStatement;
                if (parentTry != null && (CodeIdentityExpression)parentTry.CatchExpression == this)
                    return true;
                return false;
            }
        }

        public bool IsBeSetted
        {
            get
            {
                // Only the direct parent is checked: a counts as set in a=1 or a+=1 only as the
                // left operand, and only for the operators listed.
                if (Parent is CodeBinaryOperatorExpression)
                {
                    var pa = (CodeBinaryOperatorExpression) Parent;
                    if (pa.LeftExpression == this) {
                        switch (pa.Operator) {
                            case "=":
                            case "+=":
                            case "-=":
                            case "*=":
                            case "/=":
                            case "%=":
                            case "&=":
                            case "|=":
                            case "^=":
                            case "**=":
                            case "&&=":
                            case "||=":
                            case "??=":
                            case ">>=":
                            case "<<=":
                            case ">>>=":
                            case "<<<=":
                                return true;
                        }
                    }
                }
                if (Parent is CodeUnaryOperatorExpression) {
                    // The operand of ++ or -- on the direct parent also counts as set.
                    if (((CodeUnaryOperatorExpression) Parent).Operator == "++" || ((CodeUnaryOperatorExpression) Parent).Operator == "--")
                        return true;
                }
                return false;
            }
        }

        public bool IsBeTypeof
        {
            get
            {
                // Parentheses are skipped first, so x in typeof ((x)) still counts.
                if (SkipQuote() is CodeTypeOfExpression)
                    return true;
                return false;
            }
        }

        CodeObject SkipQuote()
        {
            // Walks up through any chain of CodeQuoteExpression ancestors and returns the first
            // other ancestor, or null if the chain reaches the root.
            CodeObject exp = Parent;
            while (exp != null)
            {
                if (!(exp is CodeQuoteExpression))
                    return exp;
                exp = exp.Parent;
            }
            return null;
        }
    }
}
