using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a query expression.</summary>
	public class QueryExpression : Expression
	{
		private readonly List<QueryOperator> queryOperators = new List<QueryOperator>();

		public override int Id => DotNetAstNodeId.QueryExpression;

		public IList<QueryOperator> QueryOperators => queryOperators;
		public bool HasQueryOperators => queryOperators.Count > 0;

		/// <summary>
		/// Query operators are yielded in list order and null entries are skipped.
		/// HasQueryOperators can therefore be true while no operator child is yielded.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in queryOperators) if (item != null) yield return item;
		}
	}
}
