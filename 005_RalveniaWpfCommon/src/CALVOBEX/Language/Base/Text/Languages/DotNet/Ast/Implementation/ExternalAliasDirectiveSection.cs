using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a section of extern alias directives.</summary>
	public class ExternalAliasDirectiveSection : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		private readonly List<ExternalAliasDirective> directives = new List<ExternalAliasDirective>();

		public override int Id => DotNetAstNodeId.ExternalAliasDirectiveSection;

		public IList<ExternalAliasDirective> Directives => directives;
		public bool HasDirectives => directives.Count > 0;

		/// <summary>
		/// Directives are yielded in list order and null entries are skipped. HasDirectives counts
		/// the null entries too.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in directives) if (item != null) yield return item;
		}
	}
}
