/*
 * Attaches a label to a following statement and writes it as the label name, a colon, and then
 * that statement.
 */
using System;

namespace JScriptCodeDom
{
	internal class CodeLabelStatement : CodeStatement
	{
		private CodeIdentityExpression Identity;
		private CodeStatement InnerStatement;

		public CodeLabelStatement(string name,CodeStatement following)
		{
			if(following == null)
				throw new ArgumentNullException("following");

			// The label adds no semicolon of its own, and any ending comes from the inner
			// statement.
			HaveSemicolon = false;
			SkipSemi = true;
			Identity = new CodeIdentityExpression(name);
			InnerStatement = following;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			writer.Write(Identity.Name + ":");
			if(InnerStatement == null) {
				writer.Write(";");
				return;
			}
			InnerStatement.WriteCode(writer);
		}

		public override int ChildCount
		{
			get { return 2; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index == 0)
				return Identity;
			return InnerStatement;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index == 0) {
				Identity = (CodeIdentityExpression)codeObj;
				return;
			}
			// Setting the inner child to null stores an empty statement instead, so the label is
			// still followed by a statement.
			InnerStatement = codeObj == null ? new CodeEmptyStatement() : (CodeStatement)codeObj;
		}
	}
}
