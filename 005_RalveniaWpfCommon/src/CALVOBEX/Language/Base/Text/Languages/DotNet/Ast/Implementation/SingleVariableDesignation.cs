using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a designation of a single variable.</summary>
	public class SingleVariableDesignation : Designation
	{
		public override int Id => DotNetAstNodeId.SingleVariableDesignation;

		public SimpleName Name { get; set; }

		/// <summary>
		/// Name is the only child added here. When it is null, only the base children remain.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Name != null) yield return Name;
		}
	}
}
