namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a generic type parameter.</summary>
	public interface ITypeParameter : ITypeDefinition
	{
		ITypeMemberDefinition DeclaringMember { get; }
		bool HasDefaultConstructorConstraint { get; }
		bool HasNotNullableValueTypeConstraint { get; }
		bool HasReferenceTypeConstraint { get; }
		bool IsContravariant { get; }
		bool IsCovariant { get; }
		/// <summary>
		/// This is a zero-based index. For parameters read from binaries it comes from
		/// Type.GenericParameterPosition.
		/// </summary>
		int TypeParameterPosition { get; }
	}
}
