using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a class or module declaration.</summary>
	public class ClassDeclaration : TypeDeclaration
	{
		/// <summary>
		/// Base types are kept as qualified names, not resolved types.
		/// </summary>
		private readonly List<QualifiedName> baseTypes = new List<QualifiedName>();
		private readonly List<TypeParameter> typeParameters = new List<TypeParameter>();

		public override int Id => DotNetAstNodeId.ClassDeclaration;

		public IList<QualifiedName> BaseTypes => baseTypes;
		public bool HasBaseTypes => baseTypes.Count > 0;
		public ClassBody Body { get; set; }
		public IList<TypeParameter> TypeParameters => typeParameters;
		public bool HasTypeParameters => typeParameters.Count > 0;

		/// <summary>Gets or sets whether the declaration is a VB module (standard module) rather than a class.</summary>
		public bool IsModule { get; set; }

		/// <summary>
		/// Kind stays Class even when IsModule is set, so only IsModule tells a module apart.
		/// </summary>
		public override TypeDeclarationKind Kind => TypeDeclarationKind.Class;

		/// <summary>
		/// Yields the base children, then base types, Body and type parameters. Null list entries
		/// and a null Body are skipped, so the walk never yields null.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in baseTypes) if (item != null) yield return item;
			if (Body != null) yield return Body;
			foreach (IAstNode item in typeParameters) if (item != null) yield return item;
		}
	}
}
