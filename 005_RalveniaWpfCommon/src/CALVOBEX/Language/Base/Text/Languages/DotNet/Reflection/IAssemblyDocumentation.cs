namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the documentation of the types and members of an assembly.</summary>
	public interface IAssemblyDocumentation
	{
		IDocumentationProvider GetDocumentation(ITypeDefinition typeDef);
		IDocumentationProvider GetDocumentation(ITypeMemberDefinition typeMemberDef);
	}
}
