/*
 * Holds one declaration with its variables and writes them comma-separated after an optional
 * 'export ' and the keyword. Its children are exactly the variables, and HaveNoReference walks
 * their initializers to tell whether any of them mentions an identifier.
 */
namespace JScriptCodeDom
{
	public class CodeVariableDeclarationStatement : CodeStatement
	{
		//var,let,const,optional
		private string _keyword;
		public bool IsExport = false;
		public CodeVariableDeclarationExpressionCollection Variables = new CodeVariableDeclarationExpressionCollection();

		public CodeVariableDeclarationStatement(string keyword)
		{
			_keyword = keyword;
			HaveSemicolon = true;
		}

		public string Keyword
		{
			get { return _keyword; }
		}

		/// <summary>
		/// Depth-first search over the child tree that returns true as soon as any node is an
		/// identifier expression; a null node or a tree without one gives false, so an initializer
		/// a+1 gives true.
		/// </summary>
		private static bool CheckReference(CodeObject exp)
		{
			if(exp == null)
				return false;

			if(exp is CodeIdentityExpression)
				return true;

			for(int index=0;index < exp.ChildCount;index++)
				if(CheckReference(exp.GetChild(index)))
					return true;

			return false;
		}

		public bool HaveNoReference()
		{
			foreach(CodeVariableDeclarationExpression vde in Variables)
				if(CheckReference(vde.InitExpression))
					return false;

			return true;
		}

		protected override void WriteStatementCode(CodeWriter writer)
		{
			// An empty variable list writes nothing, not even 'export' or the keyword.
			if(Variables.Count == 0)
				return;

			if(IsExport)
				writer.Write("export ");

			// A null or empty keyword lets the output start directly with the first variable.
			if(!string.IsNullOrEmpty(_keyword)) {
				writer.Write(_keyword);
				writer.Write(" ");
			}

			for(int i=0;i < Variables.Count;i++) {

				if(i != 0)
					writer.Write(",");

				Variables[i].WriteCode(writer);
			}
		}

		public override int ChildCount
		{
			get{ return Variables.Count; }
		}

		protected override CodeObject GetChildInternal(int index)
		{
			return Variables[index];
		}

		public override void SetChildInternal(int index,CodeObject codeObj)
		{
			Variables[index] = codeObj;
		}
	}
}
