using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "Ordering."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @Ordering : AstNodeBase
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10087; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.OrderingDirection directionValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression expressionValue;

		/// <summary>
		/// Gets or sets the child Direction node.
		/// </summary>
		/// <value>The child Direction node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.OrderingDirection Direction
		{
			get { return this.directionValue; }
			set { this.directionValue = value; }
		}

		/// <summary>
		/// Gets or sets the child Expression node.
		/// </summary>
		/// <value>The child Expression node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Expression Expression
		{
			get { return this.expressionValue; }
			set { this.expressionValue = value; }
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

			if (expressionValue != null)
				yield return expressionValue;
		}
	}
}
