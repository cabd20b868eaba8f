using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "OrderByQueryOperator."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @OrderByQueryOperator : QueryOperator
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10086; } }

		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Ordering> orderingsValue;

		/// <summary>
		/// Gets the list of Ordering children.
		/// </summary>
		/// <value>The list of Ordering children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Ordering> Orderings
		{
			get
			{
				if (orderingsValue == null)
					orderingsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Ordering>();
				return orderingsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Orderings"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Orderings"/> list has at least one item in it.</value>
		public bool HasOrderings
		{
			get
			{
				if ((orderingsValue != null) && (orderingsValue.Count > 0))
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

			if (orderingsValue != null)
				foreach (IAstNode item in orderingsValue)
					if (item != null)
						yield return item;
		}
	}
}
