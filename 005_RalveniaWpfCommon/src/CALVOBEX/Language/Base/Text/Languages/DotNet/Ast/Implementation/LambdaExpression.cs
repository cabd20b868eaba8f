namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a lambda expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class LambdaExpression : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers modifiersValue;
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> parametersValue;
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement> statementsValue;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10070;
			} 
		}
		
		/// <summary>Gets or sets the modifiers for this expression.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers Modifiers 
		{ 
			get 
			{ 
				return this.modifiersValue;
			} 
			set
			{
				this.modifiersValue = value;
			}
		}
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LambdaExpression" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> Parameters 
		{ 
			get 
			{
				if (this.parametersValue == null)
				{
					this.parametersValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration>();
				}
				return this.parametersValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration">Parameters</see>.</summary>
		public bool HasParameters
		{
			get
			{
				if ((this.parametersValue != null) && (this.parametersValue.Count > 0))
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LambdaExpression" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement> Statements 
		{ 
			get 
			{
				if (this.statementsValue == null)
				{
					this.statementsValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement>();
				}
				return this.statementsValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement">Statements</see>.</summary>
		public bool HasStatements
		{
			get
			{
				if ((this.statementsValue != null) && (this.statementsValue.Count > 0))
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
			if (this.parametersValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.parametersValue)
				{
					if (item != null)
						yield return item;
				}
			}
			if (this.statementsValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.statementsValue)
				{
					if (item != null)
						yield return item;
				}
			}
		}
	}
}
