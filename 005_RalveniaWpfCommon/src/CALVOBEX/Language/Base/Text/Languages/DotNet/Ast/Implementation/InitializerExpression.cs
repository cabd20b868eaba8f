namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents an initializer expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class InitializerExpression : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression
	{
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression> initializersValue;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10061;
			} 
		}
		
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InitializerExpression" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression> Initializers 
		{ 
			get 
			{
				if (this.initializersValue == null)
				{
					this.initializersValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression>();
				}
				return this.initializersValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression">Initializers</see>.</summary>
		public bool HasInitializers
		{
			get
			{
				if ((this.initializersValue != null) && (this.initializersValue.Count > 0))
				{
					return true;
				}
				return false;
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
			if (this.initializersValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.initializersValue)
				{
					if (item != null)
						yield return item;
				}
			}
		}
	}
}
