using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB
{
	/// <summary>
	/// Represents a VB language grammar options.
	/// </summary>
	public interface IVBGrammarOptions
	{
		/// <summary>
		/// Gets the root non-terminal.
		/// </summary>
		DotNetGrammarRootNonTerminal RootNonTerminal { get; }
	}
}
