using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "ParameterDeclaration."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @ParameterDeclaration : AstNodeBase
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10088; } }

		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.AttributeSection> attributeSectionsValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression initializerValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterModifiers modifiersValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.SimpleName nameValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName typeValue;

		/// <summary>
		/// Gets the list of AttributeSection children.
		/// </summary>
		/// <value>The list of AttributeSection children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.AttributeSection> AttributeSections
		{
			get
			{
				if (attributeSectionsValue == null)
					attributeSectionsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.AttributeSection>();
				return attributeSectionsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="AttributeSections"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="AttributeSections"/> list has at least one item in it.</value>
		public bool HasAttributeSections
		{
			get
			{
				if ((attributeSectionsValue != null) && (attributeSectionsValue.Count > 0))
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
		/// Gets or sets the child Modifiers node.
		/// </summary>
		/// <value>The child Modifiers node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterModifiers Modifiers
		{
			get { return this.modifiersValue; }
			set { this.modifiersValue = value; }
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
		/// Gets or sets the child Type node.
		/// </summary>
		/// <value>The child Type node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName Type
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

			if (attributeSectionsValue != null)
				foreach (IAstNode item in attributeSectionsValue)
					if (item != null)
						yield return item;

			if (nameValue != null)
				yield return nameValue;

			if (typeValue != null)
				yield return typeValue;

			if (initializerValue != null)
				yield return initializerValue;
		}
	}
}
