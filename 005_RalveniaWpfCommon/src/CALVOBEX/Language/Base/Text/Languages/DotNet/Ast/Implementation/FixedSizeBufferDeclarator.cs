using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a declarator of a fixed size buffer.</summary>
	public class FixedSizeBufferDeclarator : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		public override int Id => DotNetAstNodeId.FixedSizeBufferDeclarator;

		public SimpleName Name { get; set; }
		public Expression Size { get; set; }

		/// <summary>
		/// Name is yielded before Size. A missing size expression is skipped rather than yielded as
		/// null.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Name != null) yield return Name;
			if (Size != null) yield return Size;
		}
	}
}
