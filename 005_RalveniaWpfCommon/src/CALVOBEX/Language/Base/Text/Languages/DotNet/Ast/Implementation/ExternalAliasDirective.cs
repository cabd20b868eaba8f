using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents an extern alias directive.</summary>
	public class ExternalAliasDirective : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		public override int Id => DotNetAstNodeId.ExternalAliasDirective;

		/// <summary>
		/// Alias is a plain string, not a node, so it never appears among the children.
		/// </summary>
		public string Alias { get; set; }
	}
}
