namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	using System.Collections.Generic;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;

	/// <summary>Represents a local function statement.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "19.1.682.0")]
	public class LocalFunctionStatement : Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Statement
	{
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LocalFunctionStatementBody bodyValue = null;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Modifiers modifiersValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName nameValue = null;
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> parametersValue;
		private Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration returnTypeValue = null;
		private System.Collections.Generic.IList<Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter> typeParametersValue;

		/// <summary>Gets the node type ID of this AST node.</summary>
		public override int Id
		{
			get
			{
				return 10073;
			}
		}

		/// <summary>Gets or sets the body for this statement.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LocalFunctionStatementBody Body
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
		/// <summary>Gets or sets the modifiers for this statement.</summary>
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
		/// <summary>Gets or sets the name for this declaration.</summary>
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
		/// <summary>Gets a collection containing the
		/// <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LocalFunctionStatement" />'s
		/// <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration" />
		/// items.</summary>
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
		/// <summary>Returns a value indicating whether this AST node has any
		/// <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration">Parameters
		/// </see>.</summary>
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
		/// <summary>Gets or sets the return type for this declaration.</summary>
		public Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration ReturnType
		{
			get
			{
				return this.returnTypeValue;
			}
			set
			{
				this.returnTypeValue = value;
			}
		}
		/// <summary>Gets a collection containing the
		/// <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.LocalFunctionStatement" />'s
		/// <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter" />
		/// items.</summary>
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
		/// <summary>Returns a value indicating whether this AST node has any
		/// <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter">TypeParameters
		/// </see>.</summary>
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
			if (this.returnTypeValue != null)
			{
				yield return this.returnTypeValue;
			}
			if (this.nameValue != null)
			{
				yield return this.nameValue;
			}
			if (this.typeParametersValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.typeParametersValue)
				{
					if (item != null)
						yield return item;
				}
			}
			if (this.parametersValue != null)
			{
				foreach (ActiproSoftware.Text.Parsing.IAstNode item in this.parametersValue)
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
	}
}
