using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents the body of a custom event declaration.</summary>
	public class EventBody : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		private readonly List<AccessorDeclaration> accessors = new List<AccessorDeclaration>();

		public override int Id => DotNetAstNodeId.EventBody;

		public IList<AccessorDeclaration> Accessors => accessors;
		public bool HasAccessors => accessors.Count > 0;

		/// <summary>
		/// Accessors are yielded in list order after the base children, and null entries are
		/// skipped. An empty list makes HasAccessors false.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in accessors) if (item != null) yield return item;
		}
	}
}
