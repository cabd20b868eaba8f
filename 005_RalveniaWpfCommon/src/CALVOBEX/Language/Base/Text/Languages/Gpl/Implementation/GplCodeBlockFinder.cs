using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation
{
    /// <summary>
    /// Represents the <see cref="CodeBlockFinder" /> class for the Gpl editor.
    /// </summary>
    public class GplCodeBlockFinder : DotNetCodeBlockFinderBase { }
}
