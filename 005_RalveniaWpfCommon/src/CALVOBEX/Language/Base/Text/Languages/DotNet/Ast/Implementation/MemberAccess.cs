namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a member access expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class MemberAccess : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression
	{
		private string aliasValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.MemberAccessKind kindValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName nameValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression targetExpressionValue = null;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10077;
			} 
		}
		
		/// <summary>Gets or sets the alias for this member access.</summary>
		public string Alias 
		{ 
			get 
			{ 
				return this.aliasValue;
			} 
			set
			{
				this.aliasValue = value;
			}
		}
		/// <summary>Gets or sets the member access kind for this expression.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.MemberAccessKind Kind 
		{ 
			get 
			{ 
				return this.kindValue;
			} 
			set
			{
				this.kindValue = value;
			}
		}
		/// <summary>Gets or sets the name for this member access.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName Name 
		{ 
			get 
			{ 
				return this.nameValue;
			} 
			set
			{
				this.nameValue = value;
			}
		}
		/// <summary>Gets or sets the target expression for this member access.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression TargetExpression 
		{ 
			get 
			{ 
				return this.targetExpressionValue;
			} 
			set
			{
				this.targetExpressionValue = value;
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
			if (this.targetExpressionValue != null)
			{
				yield return this.targetExpressionValue;
			}
			if (this.nameValue != null)
			{
				yield return this.nameValue;
			}
		}
	}
}
