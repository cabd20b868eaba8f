namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a namespace in the reflection model.</summary>
	public interface INamespaceDefinition
	{
		INamespaceDefinitionCollection Children { get; }
		ITypeMemberDefinitionCollection ExtensionMethods { get; }
		string FullName { get; }
		string Name { get; }
		ITypeDefinitionCollection StandardModules { get; }
		ITypeDefinitionCollection Types { get; }
		string ToTreeString(int indentLevel);
	}
}
