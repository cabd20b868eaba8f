using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "PropertyDeclaration."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @PropertyDeclaration : TypeMemberDeclaration, INamedTypeMember
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10094; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.PropertyBody bodyValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> implementsValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression initializerValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName nameValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> parametersValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration typeValue;

		/// <summary>
		/// Gets or sets the child Body node.
		/// </summary>
		/// <value>The child Body node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.PropertyBody Body
		{
			get { return this.bodyValue; }
			set { this.bodyValue = value; }
		}

		/// <summary>
		/// Gets the list of QualifiedName children.
		/// </summary>
		/// <value>The list of QualifiedName children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> Implements
		{
			get
			{
				if (implementsValue == null)
					implementsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName>();
				return implementsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Implements"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Implements"/> list has at least one item in it.</value>
		public bool HasImplements
		{
			get
			{
				if ((implementsValue != null) && (implementsValue.Count > 0))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the child Initializer node.
		/// </summary>
		/// <value>The child Initializer node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression Initializer
		{
			get { return this.initializerValue; }
			set { this.initializerValue = value; }
		}

		/// <summary>
		/// Gets or sets the child Name node.
		/// </summary>
		/// <value>The child Name node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName Name
		{
			get { return this.nameValue; }
			set { this.nameValue = value; }
		}

		/// <summary>
		/// Gets the list of ParameterDeclaration children.
		/// </summary>
		/// <value>The list of ParameterDeclaration children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> Parameters
		{
			get
			{
				if (parametersValue == null)
					parametersValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration>();
				return parametersValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Parameters"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Parameters"/> list has at least one item in it.</value>
		public bool HasParameters
		{
			get
			{
				if ((parametersValue != null) && (parametersValue.Count > 0))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the child Type node.
		/// </summary>
		/// <value>The child Type node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration Type
		{
			get { return this.typeValue; }
			set { this.typeValue = value; }
		}

		/// <summary>
		/// Gets an enumerator that returns children.
		/// </summary>
		/// <returns>An enumerator that returns children.</returns>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
				while (baseEnumerator.MoveNext())
					yield return baseEnumerator.Current;

			if (typeValue != null)
				yield return typeValue;

			if (nameValue != null)
				yield return nameValue;

			if (parametersValue != null)
				foreach (IAstNode item in parametersValue)
					if (item != null)
						yield return item;

			if (initializerValue != null)
				yield return initializerValue;

			if (implementsValue != null)
				foreach (IAstNode item in implementsValue)
					if (item != null)
						yield return item;

			if (bodyValue != null)
				yield return bodyValue;
		}

		/// <summary>
		/// Gets the type of this member.
		/// </summary>
		/// <value>The type of this member.</value>
		public sealed override TypeMemberDeclarationKind Kind { get { return TypeMemberDeclarationKind.Property; } }
	}
}
