/*
 * Statement nodes for the JavaScript control-flow constructs: with, if/else, while, do-while, and
 * switch case or default labels. Each class keeps its parts in public fields and exposes them
 * through an index-based child getter and setter plus a fixed ChildCount. WriteStatementCode
 * writes keywords and punctuation to the CodeWriter, then lets each child expression or block
 * write itself in source order. Children are written without null checks, except the else branch
 * and the case condition.
 */
using System.CodeDom;
namespace JScriptCodeDom
{
    public class CodeWithStatement : CodeStatement
    {
        public CodeExpression Expression;
        public CodeBlock Block;
        /// <summary>
        /// Writes with(expr) followed by whatever the block writes. The keyword and the parenthesis
        /// are separate writes with no space between them.
        /// </summary>
        protected override void WriteStatementCode(CodeWriter writer)
        {
            writer.Write("with");
            writer.Write("(");
            Expression.WriteCode(writer);
            writer.Write(")");
            Block.WriteCode(writer);
        }
        /// <summary>
        /// Index 1 replaces Expression, and any other index, including 0, replaces Block.
        /// </summary>
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 1)
            {
                Expression = (CodeExpression)codeObj;
            }
            else
            {
                Block = (CodeBlock)codeObj;
            }            
        }
        /// <summary>
        /// Mirrors the setter: index 1 gives Expression and every other index gives Block.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 1)
            {
                return Expression;
            }
            return Block;
        }
        public override int ChildCount
        {
            get
            {
                return 2;
            }
        }
    }
    public class CodeIfElseStatement : CodeStatement
    {
        public CodeExpression Condition;
        public CodeBlock TrueBlock;
        public CodeBlock ElseBlock;

        protected override void WriteStatementCode(CodeWriter writer)
        {
            writer.Write("if(");
            Condition.WriteCode(writer);
            writer.Write(")");
            TrueBlock.WriteCode(writer);
            // When ElseBlock is null, nothing is written after the true block. The trailing space
            // in "else " keeps the keyword apart from the block's own output.
            if (ElseBlock != null)
            {
                writer.Write("else ");
                ElseBlock.WriteCode(writer);
            }
        }

        /// <summary>
        /// Reports three children even without an else branch, so GetChildInternal(2) can return
        /// null.
        /// </summary>
        public override int ChildCount
        {
            get
            {
                return 3;
            }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 0)
            {
                return Condition;
            }
            if (index == 1)
            {
                return TrueBlock;
            }
            return ElseBlock;
        }

        /// <summary>
        /// Each index sets only its own field, and an index outside 0 to 2 changes nothing and
        /// raises no error.
        /// </summary>
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 0)
            {
                Condition = (CodeExpression)codeObj;
            }
            if (index == 1)
            {
                TrueBlock = (CodeBlock)codeObj;
            }
            if (index == 2)
            {
                ElseBlock = (CodeBlock)codeObj;
            }
        }
    }

    public class CodeWhileStatement : CodeStatement
    {
        public CodeExpression Condition;
        public CodeBlock Block;

        public override int ChildCount
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Index 1 gives Condition and any other index gives Block.
        /// </summary>
        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 1)
            {
                return Condition;
            }
            return Block;
        }

        /// <summary>
        /// Only indices 0 and 1 assign a field, and other indices are ignored.
        /// </summary>
        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 1)
            {
                Condition = (CodeExpression)codeObj;
            }
            if(index==0)
            {
                Block = (CodeBlock)codeObj;
            }
        }
        /// <summary>
        /// No semicolon follows the block, unlike the do-while form.
        /// </summary>
        protected override void WriteStatementCode(CodeWriter writer)
        {
            writer.Write("while(");
            Condition.WriteCode(writer);
            writer.Write(")");
            Block.WriteCode(writer);
        }
    }

    public class CodeDoWhileStatement : CodeStatement
    {
        public CodeExpression Condition;
        public CodeBlock Block;

        public override int ChildCount
        {
            get
            {
                return 2;
            }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 1)
            {
                return Condition;
            }
            return Block;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 1)
            {
                Condition = (CodeExpression)codeObj;
            }
            if (index == 0)
            {
                Block = (CodeBlock)codeObj;
            }
        }
        /// <summary>
        /// The closing semicolon belongs to the do-while syntax, so it is written here. For a
        /// condition i&lt;3 the output is do, then the block, then while(i&lt;3);.
        /// </summary>
        protected override void WriteStatementCode(CodeWriter writer)
        {
            writer.Write("do");
            Block.WriteCode(writer);
            writer.Write("while(");
            Condition.WriteCode(writer);
            writer.Write(");");
        }
    }

    public class CodeCaseStatement : CodeStatement
    {
        public CodeExpression Condition;
        public CodeBlock Block;

        public override int ChildCount
        {
            get
            {
                return 2;
            }
        }

        protected override CodeObject GetChildInternal(int index)
        {
            if (index == 1)
            {
                return Condition;
            }
            return Block;
        }

        public override void SetChildInternal(int index, CodeObject codeObj)
        {
            if (index == 1)
            {
                Condition = (CodeExpression)codeObj;
            }
            if (index == 0)
            {
                Block = (CodeBlock)codeObj;
            }
        }

        /// <summary>
        /// A null Condition marks the default label. For example, a condition 1 yields case 1:
        /// before the block. Both paths call the two-argument block writer with false, unlike the
        /// other statements in this file.
        /// </summary>
        protected override void WriteStatementCode(CodeWriter writer)
        {
            if (Condition == null)
            {
                writer.Write("default:");
                Block.WriteCode(writer,false);
                return;
            }
            writer.Write("case ");
            Condition.WriteCode(writer);
            writer.Write(":");
            Block.WriteCode(writer, false);
        }
    }
}
