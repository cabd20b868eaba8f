using System.Collections.Generic;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a delegate declaration.</summary>
	public class DelegateDeclaration : TypeDeclaration
	{
		private readonly List<TypeParameter> typeParameters = new List<TypeParameter>();
		private readonly List<ParameterDeclaration> parameters = new List<ParameterDeclaration>();

		public override int Id => DotNetAstNodeId.DelegateDeclaration;

		public IList<TypeParameter> TypeParameters => typeParameters;
		public bool HasTypeParameters => typeParameters.Count > 0;
		public IList<ParameterDeclaration> Parameters => parameters;
		public bool HasParameters => parameters.Count > 0;
		public ReturnTypeDeclaration ReturnType { get; set; }

		public override TypeDeclarationKind Kind => TypeDeclarationKind.Delegate;

		/// <summary>
		/// ReturnType comes last, after type parameters and parameters, so a walk in child order
		/// must not expect it first. Null entries and a null return type are skipped.
		/// </summary>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			while (baseEnumerator.MoveNext()) yield return baseEnumerator.Current;
			foreach (IAstNode item in typeParameters) if (item != null) yield return item;
			foreach (IAstNode item in parameters) if (item != null) yield return item;
			if (ReturnType != null) yield return ReturnType;
		}
	}
}
