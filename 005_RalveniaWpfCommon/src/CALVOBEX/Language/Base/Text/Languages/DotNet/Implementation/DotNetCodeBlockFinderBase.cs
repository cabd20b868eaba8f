using ActiproSoftware.Text.Analysis;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation
{
	/// <summary>Provides the base of the code block finders of the .NET languages, registered as the language's <see cref="ICodeBlockFinder"/>.</summary>
	public abstract class DotNetCodeBlockFinderBase : ICodeBlockFinder
	{
	}
}
