/*
 * Wraps a statement with one or more decorator expressions and writes each as '@' plus the
 * expression before the statement. Its children are the decorators in order, then the statement at
 * the last index.
 */
using System;

namespace JScriptCodeDom
{
	public class CodeDecoratedStatement : CodeStatement
	{
		public CodeExpressionCollection Decorators;
		public CodeStatement Statement;

		public CodeDecoratedStatement(CodeExpressionCollection decorators,CodeStatement statement)
		{
			// A null or empty decorator list is rejected, so a newly built instance has at least
			// two children.
			if(decorators == null || decorators.Count == 0)
				throw new ArgumentException("decorators");

			if(statement == null)
				throw new ArgumentNullException("statement");

			Decorators = decorators;
			Statement = statement;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			for(int index=0;index < Decorators.Count;index++) {
				writer.Write("@");
				Decorators[index].WriteCode(writer);
				// Each decorator ends with a line break when the writer asks for lines, otherwise
				// with a single space.
				if(writer.ShouldWriteLine)
					writer.WriteLine();
				else
					writer.Write(" ");
			}

			// The inner statement's SkipSemi is forced to true only while it is written, and the
			// finally block restores the caller's value even if writing throws.
			bool skipsemi = Statement.SkipSemi;
			Statement.SkipSemi = true;

			try {
				Statement.WriteCode(writer);
			}finally {
				Statement.SkipSemi = skipsemi;
			}
		}

		public override int ChildCount {
			get { return Decorators.Count + 1; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index < Decorators.Count)
				return Decorators[index];
			return Statement;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index < Decorators.Count)
				Decorators[index] = (CodeExpression)codeObj;
			else
				Statement = (CodeStatement)codeObj;
		}
	}
}
