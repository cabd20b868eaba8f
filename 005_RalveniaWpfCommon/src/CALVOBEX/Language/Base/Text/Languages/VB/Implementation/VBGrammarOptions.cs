namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
    using DotNet.Implementation;

    /// <summary>
    /// Represents the Visual Basic grammar options.
    /// </summary>
    public class VBGrammarOptions : DotNetGrammarOptionsBase, IVBGrammarOptions
    {
    }
}
