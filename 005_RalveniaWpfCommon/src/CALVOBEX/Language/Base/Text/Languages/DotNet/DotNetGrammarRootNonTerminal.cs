namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet
{
	/// <summary>Specifies the non-terminal from which a .NET language grammar starts parsing.</summary>
	public enum DotNetGrammarRootNonTerminal
	{
		/// <summary>A whole source file.</summary>
		CompilationUnit,
	}
}
