namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a lock statement.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class LockStatement : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement childStatementValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression expressionValue = null;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10076;
			} 
		}
		
		/// <summary>Gets or sets the child statement for this statement.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement ChildStatement 
		{ 
			get 
			{ 
				return this.childStatementValue;
			} 
			set
			{
				this.childStatementValue = value;
			}
		}
		/// <summary>Gets or sets the expression for this statement.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression Expression 
		{ 
			get 
			{ 
				return this.expressionValue;
			} 
			set
			{
				this.expressionValue = value;
			}
		}
		/// <summary>Gets a series of <see cref="ActiproSoftware.Text.Parsing.IAstNode" /> child nodes contained by this AST node.</summary>
		protected override System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator()
		{
		System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
			{
				while (baseEnumerator.MoveNext())
					yield return baseEnumerator.Current;
			}
			if (this.expressionValue != null)
			{
				yield return this.expressionValue;
			}
			if (this.childStatementValue != null)
			{
				yield return this.childStatementValue;
			}
		}
	}
}
