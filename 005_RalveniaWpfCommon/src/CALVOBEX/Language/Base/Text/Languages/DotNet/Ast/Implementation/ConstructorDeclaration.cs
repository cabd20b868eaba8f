using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a constructor declaration.</summary>
	public class ConstructorDeclaration : TypeMemberDeclaration
	{
		private readonly List<ParameterDeclaration> parameters = new List<ParameterDeclaration>();

		public override int Id => DotNetAstNodeId.ConstructorDeclaration;

		public SimpleName Name { get; set; }
		public IList<ParameterDeclaration> Parameters => parameters;
		public bool HasParameters => parameters.Count > 0;
		public ConstructorBody Body { get; set; }

		public override TypeMemberDeclarationKind Kind => TypeMemberDeclarationKind.Constructor;

		/// <summary>
		/// Order is base children, Name, parameters, then Body. A null Name, a null Body and null
		/// parameter entries are skipped, so consumers never see a null child.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			if (Name != null) yield return Name;
			foreach (IAstNode item in parameters) if (item != null) yield return item;
			if (Body != null) yield return Body;
		}
	}
}
