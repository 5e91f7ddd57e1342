/*
 * Writes a switch statement: the condition in parentheses, then every case clause inside a block.
 * Children are the cases in order, followed by the condition at the last index, so the condition's
 * index moves as cases are added.
 */
using System;

namespace JScriptCodeDom
{
	public class CodeSwitchStatement : CodeStatement
	{
		public CodeExpression Condition;
		
        public CodeCaseStatementCollection Cases = new CodeCaseStatementCollection();

		public override int ChildCount
        {
            get { return Cases.Count + 1; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			if(index < Cases.Count)
				return (CodeStatement)Cases[index];
			return Condition;
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			if(index < Cases.Count)
				Cases[index] = (CodeStatement)codeObj;			
			else
				Condition = (CodeExpression)codeObj;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			writer.Write("switch(");
			Condition.WriteCode(writer);
			writer.Write(")");
			writer.WriteBlockStart(true);
            int count = Cases.Count;
            for(int i = 0;i < count;i++) {

                CodeStatement stmt = (CodeStatement)Cases[i];
                // Only the final case has SkipSemi set before it is written, and it stays set
                // afterwards; earlier cases keep their own setting.
                if(i+1 == count)
			        stmt.SkipSemi = true;
                stmt.WriteCode(writer);
            }
			writer.WriteBlockEnd(true);
		}
	}
}
