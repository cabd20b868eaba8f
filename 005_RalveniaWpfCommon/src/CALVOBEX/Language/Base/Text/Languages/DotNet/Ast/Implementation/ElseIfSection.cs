using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents an else-if section of an if statement.</summary>
	public class ElseIfSection : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		public override int Id => DotNetAstNodeId.ElseIfSection;

		public Expression Condition { get; set; }
		public Statement Statement { get; set; }

		/// <summary>
		/// Condition is yielded before Statement. Either may be null and is then left out of the
		/// children.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Condition != null) yield return Condition;
			if (Statement != null) yield return Statement;
		}
	}
}
