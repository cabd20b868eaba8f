namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a group query operator.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class GroupQueryOperator : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QueryOperator
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration keyValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration projectionValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration sourceValue = null;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10059;
			} 
		}
		
		/// <summary>Gets or sets the key for this query operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration Key 
		{ 
			get 
			{ 
				return this.keyValue;
			} 
			set
			{
				this.keyValue = value;
			}
		}
		/// <summary>Gets or sets the projection for this query operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration Projection 
		{ 
			get 
			{ 
				return this.projectionValue;
			} 
			set
			{
				this.projectionValue = value;
			}
		}
		/// <summary>Gets or sets the source for this query operator.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.RangeVariableDeclaration Source 
		{ 
			get 
			{ 
				return this.sourceValue;
			} 
			set
			{
				this.sourceValue = value;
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
			if (this.sourceValue != null)
			{
				yield return this.sourceValue;
			}
			if (this.keyValue != null)
			{
				yield return this.keyValue;
			}
			if (this.projectionValue != null)
			{
				yield return this.projectionValue;
			}
		}
	}
}
