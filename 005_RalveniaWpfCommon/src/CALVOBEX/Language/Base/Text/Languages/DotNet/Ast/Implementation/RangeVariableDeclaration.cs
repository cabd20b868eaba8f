using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a list of range variable declarators.</summary>
	public class RangeVariableDeclaration : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		private readonly List<RangeVariableDeclarator> declarators = new List<RangeVariableDeclarator>();

		public override int Id => DotNetAstNodeId.RangeVariableDeclaration;

		public IList<RangeVariableDeclarator> Declarators => declarators;
		public bool HasDeclarators => declarators.Count > 0;

		/// <summary>
		/// Declarators are yielded in list order and null entries are skipped. HasDeclarators
		/// counts the null entries as well.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in declarators) if (item != null) yield return item;
		}
	}
}
