using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents the return type of a member, with its attributes.</summary>
	public class ReturnTypeDeclaration : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase
	{
		private readonly List<AttributeSection> attributeSections = new List<AttributeSection>();

		public override int Id => DotNetAstNodeId.ReturnTypeDeclaration;

		public IList<AttributeSection> AttributeSections => attributeSections;
		public bool HasAttributeSections => attributeSections.Count > 0;
		public QualifiedName Type { get; set; }

		/// <summary>
		/// Attribute sections are yielded before Type. Null sections and a null Type are skipped,
		/// so a return type with only attributes still yields its sections.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in attributeSections) if (item != null) yield return item;
			if (Type != null) yield return Type;
		}
	}
}
