using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a select query operator.</summary>
	public class SelectQueryOperator : QueryOperator
	{
		public override int Id => DotNetAstNodeId.SelectQueryOperator;

		public RangeVariableDeclaration Projection { get; set; }

		/// <summary>
		/// Projection, when set, is the only child added to those of QueryOperator.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Projection != null) yield return Projection;
		}
	}
}
