namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents an expression used to invoke another expression.</summary>
	/// <remarks>An invocation expression has its <see cref="Kind" /> property set to indicate
	/// a collection, delegate, or method invocation.</remarks>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "17.1.651.0")]
	public class InvocationExpression : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression
	{
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument> argumentsValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InvocationExpressionKind kindValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression targetExpressionValue = null;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10065;
			} 
		}
		
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InvocationExpression" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument> Arguments 
		{ 
			get 
			{
				if (this.argumentsValue == null)
				{
					this.argumentsValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument>();
				}
				return this.argumentsValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument">Arguments</see>.</summary>
		public bool HasArguments
		{
			get
			{
				if ((this.argumentsValue != null) && (this.argumentsValue.Count > 0))
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>Gets or sets the kind for this statement.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InvocationExpressionKind Kind 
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
		/// <summary>Gets or sets the target for the invocation.</summary>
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
			if (this.argumentsValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.argumentsValue)
				{
					if (item != null)
						yield return item;
				}
			}
		}
	}
}
