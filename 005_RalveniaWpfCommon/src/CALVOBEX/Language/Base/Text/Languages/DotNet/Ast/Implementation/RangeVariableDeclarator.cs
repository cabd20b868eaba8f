using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a range variable declarator of a query operator, such as <c>x = expr</c>.</summary>
	public class RangeVariableDeclarator : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		public override int Id => DotNetAstNodeId.RangeVariableDeclarator;

		public SimpleName Name { get; set; }
		public QualifiedName Type { get; set; }
		public Expression Source { get; set; }

		/// <summary>
		/// Order is Name, then Type, then Source. Each may be null and is then left out, so a
		/// declarator without a type yields just its name and source.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Name != null) yield return Name;
			if (Type != null) yield return Type;
			if (Source != null) yield return Source;
		}
	}
}
