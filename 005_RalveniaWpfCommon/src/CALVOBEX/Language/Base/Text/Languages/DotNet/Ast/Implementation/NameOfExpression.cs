using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "NameOfExpression."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "17.1.651.0")]
	public class @NameOfExpression : Expression
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10080; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression childExpressionValue;

		/// <summary>
		/// Gets or sets the child ChildExpression node.
		/// </summary>
		/// <value>The child ChildExpression node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression ChildExpression
		{
			get { return this.childExpressionValue; }
			set { this.childExpressionValue = value; }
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

			if (childExpressionValue != null)
				yield return childExpressionValue;
		}
	}
}
