using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents the body of an enumeration declaration.</summary>
	public class EnumerationBody : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		private readonly List<IAstNode> members = new List<IAstNode>();

		public override int Id => DotNetAstNodeId.EnumerationBody;

		public IList<IAstNode> Members => members;
		public bool HasMembers => members.Count > 0;

		/// <summary>
		/// Members are typed IAstNode rather than a member class, so any node may be added. Null
		/// entries are skipped when children are enumerated.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in members) if (item != null) yield return item;
		}
	}
}
