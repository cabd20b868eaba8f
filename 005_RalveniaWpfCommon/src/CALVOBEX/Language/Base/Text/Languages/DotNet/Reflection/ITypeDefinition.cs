namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a type definition in the reflection model.</summary>
	public interface ITypeDefinition : ITypeReference
	{
		ITypeReferenceCollection BaseTypes { get; }
		ITypeDefinition DeclaringType { get; }
		string DocumentationComment { get; }
		string FullName { get; }
		bool IsAnonymous { get; }
		bool IsNested { get; }
		ITypeMemberDefinitionCollection Members { get; }
		string Namespace { get; }
		ITypeDefinitionCollection NestedTypes { get; }
		ISourceFileLocationCollection SourceFileLocations { get; }
		ITypeParameterCollection TypeParameters { get; }

		/// <summary>Returns the namespace declaration that encloses the specified source file location.</summary>
		INamespaceDeclaration GetNamespaceDeclaration(ISourceFileLocation location);
	}
}
