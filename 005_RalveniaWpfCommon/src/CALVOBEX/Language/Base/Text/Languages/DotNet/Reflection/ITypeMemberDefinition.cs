namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a type member definition in the reflection model.</summary>
	public interface ITypeMemberDefinition : IResolverReflectionContext
	{
		TypeMemberAccess Access { get; }
		ITypeDefinition DeclaringType { get; }
		string DocumentationComment { get; }
		ITypeDefinition ExtensionType { get; }
		/// <summary>
		/// GetterAccess and SetterAccess sit beside Access because a property's accessors can
		/// differ in access from the property itself.
		/// </summary>
		TypeMemberAccess GetterAccess { get; }
		bool IsAbstract { get; }
		bool IsAdvanced { get; }
		bool IsAsync { get; }
		bool IsDefault { get; }
		bool IsDynamicReturnType { get; }
		bool IsExtension { get; }
		bool IsFinal { get; }
		bool IsGenericMethod { get; }
		bool IsGenericMethodDefinition { get; }
		bool IsHidden { get; }
		bool IsImplicitDefaultConstructor { get; }
		bool IsLiteral { get; }
		bool IsObsolete { get; }
		bool IsReadOnly { get; }
		bool IsStatic { get; }
		bool IsVirtual { get; }
		bool IsWriteOnly { get; }
		TypeMemberDefinitionKind Kind { get; }
		string Name { get; }
		IParameterDefinitionCollection Parameters { get; }
		ITypeReference ReturnType { get; }
		TypeMemberAccess SetterAccess { get; }
		ISourceFileLocation SourceFileLocation { get; }
		ITypeReferenceCollection TypeArguments { get; }
		ITypeParameterCollection TypeParameters { get; }
	}
}
