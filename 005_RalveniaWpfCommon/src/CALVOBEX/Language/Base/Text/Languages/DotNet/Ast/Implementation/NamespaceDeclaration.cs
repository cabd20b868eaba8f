using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "NamespaceDeclaration."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @NamespaceDeclaration : AstNodeBase
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10082; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.NamespaceBody bodyValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName nameValue;

		/// <summary>
		/// Gets or sets the child Body node.
		/// </summary>
		/// <value>The child Body node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.NamespaceBody Body
		{
			get { return this.bodyValue; }
			set { this.bodyValue = value; }
		}

		/// <summary>
		/// Gets or sets the child Name node.
		/// </summary>
		/// <value>The child Name node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName Name
		{
			get { return this.nameValue; }
			set { this.nameValue = value; }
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

			if (nameValue != null)
				yield return nameValue;

			if (bodyValue != null)
				yield return bodyValue;
		}
	}
}
