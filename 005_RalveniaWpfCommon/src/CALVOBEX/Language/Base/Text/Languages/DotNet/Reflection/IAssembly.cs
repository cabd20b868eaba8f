namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for an assembly in the reflection model.</summary>
	public interface IAssembly
	{
		IAssemblyDocumentation Documentation { get; set; }
		INamespaceDefinition GlobalNamespace { get; }
		string Name { get; }
		INamespaceDefinitionCollection Namespaces { get; }
		IAssemblyName GetAssemblyName();
		string ToTreeString();
	}
}
