/*
 * Writes a for-in or for-of style loop head. The keyword given at construction sits between the
 * left-hand statement and the iterated expression, and 'for await(' replaces 'for(' when HasAwait
 * is set. Children are the statement, the expression and the block at indexes 0 to 2.
 */
using System;

namespace JScriptCodeDom
{
	public class CodeForInOfStatement : CodeStatement
	{
		public CodeStatement Statement;
		public CodeExpression Expression;

		public CodeBlock Block;
		public bool HasAwait = false;
		public string Keyword;

		public CodeForInOfStatement(string argkeyword)
		{
			Keyword = argkeyword;
		}

		public override int ChildCount
        {
            get { return 3; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index == 0)
					return Statement;
			if(index == 1)
					return Expression;
			return Block;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 0)
				Statement = (CodeStatement)codeObj;
			if(index == 1)
                Expression = (CodeExpression)codeObj;
			if(index == 2)
				Block = (CodeBlock)codeObj;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			if(HasAwait)
				writer.Write("for await(");
			else
				writer.Write("for(");

			// SkipSemi is set on the left statement so no semicolon lands inside the parentheses,
			// and it stays set afterwards; with Keyword "of" the head reads like for(let x of
			// items).
			Statement.SkipSemi = true;
			Statement.WriteCode(writer);

            writer.Write(" " + Keyword + " ");

			Expression.WriteCode(writer);

			writer.Write(")");
			Block.WriteCode(writer);
		}
	}
}
