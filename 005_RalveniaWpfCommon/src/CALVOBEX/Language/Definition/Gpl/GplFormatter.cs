using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl
{
    using ActiproSoftware.Text.Implementation;

    using Ralvenia.Common.Core.Language;


    internal static class GplFormatter
    {
        public static string Format(ILanguageService languageService, string source)
        {
            var syntaxLanguage = new GplSyntaxLanguage(languageService);
            var document = new EditorDocument {Language = syntaxLanguage};
            document.SetText(source);

            var formatter = syntaxLanguage.GetService<ActiproSoftware.Text.ITextFormatter>();
            var range = document.CurrentSnapshot.TextRangeToPositionRange(document.CurrentSnapshot.SnapshotRange);
            formatter.Format(document.CurrentSnapshot, ActiproSoftware.Text.TextPositionRange.CreateCollection(range, false), ActiproSoftware.Text.TextFormatMode.Document);

            // The snapshot is read again after Format rather than reused from before, so the
            // returned text is the formatted one.
            return document.CurrentSnapshot.Text;
        }
    }
}
