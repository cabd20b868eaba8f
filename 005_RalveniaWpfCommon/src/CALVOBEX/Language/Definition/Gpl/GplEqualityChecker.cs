/*
 * Decides whether two source texts are the same once formatted, by running each through the
 * language's document formatter and comparing the results case-insensitively. One editor document
 * and one formatter serve both texts in turn. The first formatted text must be read out before the
 * second SetText call replaces it. Trailing whitespace is trimmed first, and any text before the
 * first "Module" is dropped from each side before the comparison.
 */
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl
{
    using System;

    using ActiproSoftware.Text.Implementation;

    using Ralvenia.Common.Core.Language;


    internal static class GplEqualityChecker
    {
        public static bool AreEqual(ILanguageService languageService, string source1, string source2)
        {
            source1 = source1.TrimEnd();
            source2 = source2.TrimEnd();

            var syntaxLanguage = new GplSyntaxLanguage(languageService);
            var document = new EditorDocument { Language = syntaxLanguage };
            document.SetText(source1);

            var formatter = syntaxLanguage.GetService<ActiproSoftware.Text.ITextFormatter>();
            var range = document.CurrentSnapshot.TextRangeToPositionRange(document.CurrentSnapshot.SnapshotRange);
            formatter.Format(document.CurrentSnapshot, ActiproSoftware.Text.TextPositionRange.CreateCollection(range, false), ActiproSoftware.Text.TextFormatMode.Document);

            var test1 = document.CurrentSnapshot.Text;
            var moduleIndex1 = test1.IndexOf("Module");
            // IndexOf gives -1 when "Module" is absent and 0 when the text starts with it, and in
            // both cases the text is kept whole; only a positive index trims, e.g. a 12-character
            // header before "Module" is cut off.
            if (moduleIndex1 > 0)
            {
                test1 = test1.Substring(moduleIndex1);
            }

            document.SetText(source2);

            range = document.CurrentSnapshot.TextRangeToPositionRange(document.CurrentSnapshot.SnapshotRange);
            formatter.Format(document.CurrentSnapshot, ActiproSoftware.Text.TextPositionRange.CreateCollection(range, false), ActiproSoftware.Text.TextFormatMode.Document);
            
            var test2 = document.CurrentSnapshot.Text;
            var moduleIndex2 = test2.IndexOf("Module");
            if (moduleIndex2 > 0)
            {
                test2 = test2.Substring(moduleIndex2);
            }

            // Lowering both sides makes texts that differ only in letter case compare as equal,
            // e.g. "MODULE x" and "module X".
            return test1.ToLower() == test2.ToLower();
        }
    }
}
