namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>A source file whose declarations are merged into a project assembly.</summary>
	public interface ISourceFile
	{
		/// <summary>Gets the key of the file: its file name, or the document id when it has none.</summary>
		string Key { get; }

		/// <summary>Gets the top-level type definitions declared in the file.</summary>
		ITypeDefinitionCollection TypeDefinitions { get; }
	}
}
