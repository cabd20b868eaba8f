using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a statement that evaluates an expression.</summary>
	public class ExpressionStatement : Statement
	{
		public override int Id => DotNetAstNodeId.ExpressionStatement;

		public Expression Expression { get; set; }

		/// <summary>
		/// Expression is the only child added here. A null expression leaves just the base
		/// children.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Expression != null) yield return Expression;
		}
	}
}
