namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a reference to a type.</summary>
	public interface ITypeReference
	{
		TypeAccess Access { get; }
		/// <summary>
		/// Counts the dimensions of an array type, so int[,] gives 2.
		/// </summary>
		int ArrayRank { get; }
		IAssemblyName AssemblyName { get; }
		ITypeDefinition ElementType { get; }
		bool IsAbstract { get; }
		bool IsAdvanced { get; }
		bool IsArray { get; }
		bool IsByReference { get; }
		bool IsExtension { get; }
		bool IsGenericType { get; }
		bool IsGenericTypeDefinition { get; }
		bool IsHidden { get; }
		bool IsObsolete { get; }
		bool IsPointer { get; }
		bool IsSealed { get; }
		bool IsStandardModule { get; }
		bool IsTypeDefinition { get; }
		bool IsTypeParameter { get; }
		TypeDefinitionKind Kind { get; }
		string Name { get; }
		IQualifiedName QualifiedName { get; }
		ITypeReferenceCollection TypeArguments { get; }
	}
}
