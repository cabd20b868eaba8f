namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation
{
    using ActiproSoftware.Text.Languages.DotNet.Reflection;
    using ActiproSoftware.Text.Languages.VB;
    using DotNet.Implementation;

    /// <summary>
    /// Represents the Visual Basic grammar options.
    /// </summary>
    public class VBGrammarOptions : DotNetGrammarOptionsBase, IVBGrammarOptions
    {
    }
}
