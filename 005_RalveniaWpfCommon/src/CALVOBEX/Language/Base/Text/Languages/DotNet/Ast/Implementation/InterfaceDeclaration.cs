namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents an interface declaration.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class InterfaceDeclaration : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeDeclaration
	{
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> baseTypesValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InterfaceBody bodyValue = null;
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter> typeParametersValue;
		
		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id 
		{ 
			get 
			{ 
				return 10064;
			} 
		}
		
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InterfaceDeclaration" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> BaseTypes 
		{ 
			get 
			{
				if (this.baseTypesValue == null)
				{
					this.baseTypesValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName>();
				}
				return this.baseTypesValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName">BaseTypes</see>.</summary>
		public bool HasBaseTypes
		{
			get
			{
				if ((this.baseTypesValue != null) && (this.baseTypesValue.Count > 0))
				{
					return true;
				}
				return false;
			}
		}
		/// <summary>Gets or sets the body for this declaration.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InterfaceBody Body 
		{ 
			get 
			{ 
				return this.bodyValue;
			} 
			set
			{
				this.bodyValue = value;
			}
		}
		/// <summary>Gets a collection containing the <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InterfaceDeclaration" />'s <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter" /> items.</summary>
		public System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter> TypeParameters 
		{ 
			get 
			{
				if (this.typeParametersValue == null)
				{
					this.typeParametersValue = new System.Collections.Generic.List<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter>();
				}
				return this.typeParametersValue;
			} 
		}
		/// <summary>Returns a value indicating whether this AST node has any <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter">TypeParameters</see>.</summary>
		public bool HasTypeParameters
		{
			get
			{
				if ((this.typeParametersValue != null) && (this.typeParametersValue.Count > 0))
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
			if (this.typeParametersValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.typeParametersValue)
				{
					if (item != null)
						yield return item;
				}
			}
			if (this.baseTypesValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.baseTypesValue)
				{
					if (item != null)
						yield return item;
				}
			}
			if (this.bodyValue != null)
			{
				yield return this.bodyValue;
			}
		}
		/// <summary>Gets the kind of type declaration this is.</summary>
		public sealed override Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeDeclarationKind Kind { get { return TypeDeclarationKind.Interface; } }
	}
}
