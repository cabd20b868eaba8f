using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a for each statement.</summary>
	public class ForEachStatement : Statement
	{
		public override int Id => DotNetAstNodeId.ForEachStatement;

		public Expression ElementExpression { get; set; }
		public Expression EnumerableExpression { get; set; }
		public Statement ChildStatement { get; set; }

		/// <summary>
		/// Order is element, enumerable, then body. Any of the three may be null and is then left
		/// out of the children.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (ElementExpression != null) yield return ElementExpression;
			if (EnumerableExpression != null) yield return EnumerableExpression;
			if (ChildStatement != null) yield return ChildStatement;
		}
	}
}
