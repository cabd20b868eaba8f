using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "MethodDeclaration."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @MethodDeclaration : TypeMemberDeclaration, INamedTypeMember
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10079; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.MethodBody bodyValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> handlesValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> implementsValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName nameValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> parametersValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration returnTypeValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter> typeParametersValue;

		/// <summary>
		/// Gets or sets the child Body node.
		/// </summary>
		/// <value>The child Body node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.MethodBody Body
		{
			get { return this.bodyValue; }
			set { this.bodyValue = value; }
		}

		/// <summary>
		/// Gets the list of QualifiedName children.
		/// </summary>
		/// <value>The list of QualifiedName children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName> Handles
		{
			get
			{
				if (handlesValue == null)
					handlesValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName>();
				return handlesValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Handles"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Handles"/> list has at least one item in it.</value>
		public bool HasHandles
		{
			get
			{
				if ((handlesValue != null) && (handlesValue.Count > 0))
					return true;
				return false;
			}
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
		/// Gets or sets the child ReturnType node.
		/// </summary>
		/// <value>The child ReturnType node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration ReturnType
		{
			get { return this.returnTypeValue; }
			set { this.returnTypeValue = value; }
		}

		/// <summary>
		/// Gets the list of TypeParameter children.
		/// </summary>
		/// <value>The list of TypeParameter children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter> TypeParameters
		{
			get
			{
				if (typeParametersValue == null)
					typeParametersValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.TypeParameter>();
				return typeParametersValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="TypeParameters"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="TypeParameters"/> list has at least one item in it.</value>
		public bool HasTypeParameters
		{
			get
			{
				if ((typeParametersValue != null) && (typeParametersValue.Count > 0))
					return true;
				return false;
			}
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

			if (returnTypeValue != null)
				yield return returnTypeValue;

			if (nameValue != null)
				yield return nameValue;

			if (typeParametersValue != null)
				foreach (IAstNode item in typeParametersValue)
					if (item != null)
						yield return item;

			if (parametersValue != null)
				foreach (IAstNode item in parametersValue)
					if (item != null)
						yield return item;

			if (implementsValue != null)
				foreach (IAstNode item in implementsValue)
					if (item != null)
						yield return item;

			if (handlesValue != null)
				foreach (IAstNode item in handlesValue)
					if (item != null)
						yield return item;

			if (bodyValue != null)
				yield return bodyValue;
		}

		/// <summary>
		/// Gets the type of this member.
		/// </summary>
		/// <value>The type of this member.</value>
		public sealed override TypeMemberDeclarationKind Kind { get { return TypeMemberDeclarationKind.Method; } }
	}
}
