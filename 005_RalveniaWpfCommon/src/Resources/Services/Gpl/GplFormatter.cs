/*
 * Formats GPL source by loading it into a throwaway Actipro editor document that uses the GPL
 * syntax language, then running that language's text formatter over the whole text. FormatLines
 * splits the formatted result into lines. AreEqual formats two sources the same way and compares
 * them case-insensitively from the first "Module" onward. Between calls the class keeps only the
 * language service used to build each GplSyntaxLanguage.
 */
using System;
using System.Linq;

using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Core.Language;

using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;

namespace Ralvenia.Wpf.Common.Resources.Services.Gpl
{
    /// <summary>
    /// Class to handling formatting of GPL source code.
    /// </summary>
    public class GplFormatter : IGplFormatter
    {
        private readonly ILanguageService languageService;

        /// <summary>
        /// Instantiates a new <see cref="GplFormatter"/> object.
        /// </summary>
        /// <param name="languageService"></param>
        public GplFormatter(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        /// <summary>
        /// Formats the specified GPL source code.
        /// </summary>
        /// <seealso cref="IGplFormatter.Format(string)"/>
        public string Format(string source)
        {
            // A new language and document on each call means nothing from an earlier format
            // carries into the next.
            GplSyntaxLanguage language = new GplSyntaxLanguage(languageService);
            ActiproSoftware.Text.Implementation.EditorDocument document = new ActiproSoftware.Text.Implementation.EditorDocument();
            document.Language = language;
            document.SetText(source);

            ActiproSoftware.Text.ITextFormatter formatter = language.GetService<ActiproSoftware.Text.ITextFormatter>();
            // The range covers the full snapshot, so the whole source is formatted rather than a
            // selection.
            ActiproSoftware.Text.TextPositionRange range = document.CurrentSnapshot.TextRangeToPositionRange(document.CurrentSnapshot.SnapshotRange);
            formatter.Format(document.CurrentSnapshot, ActiproSoftware.Text.TextPositionRange.CreateCollection(range, false), ActiproSoftware.Text.TextFormatMode.All);

            // CurrentSnapshot is read again after formatting so the returned text includes the
            // formatter's edits.
            return document.CurrentSnapshot.Text;
        }

        /// <summary>
        /// Formats the specified GPL source code into separate lines.
        /// </summary>
        /// <seealso cref="IGplFormatter.FormatLines(string, bool)"/>
        public string[] FormatLines(string source, bool trimEnd = true)
        {
            // Splits on Environment.NewLine only and keeps empty entries, so blank lines inside
            // the code survive.
            var lines = Format(source).Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

            if (trimEnd)
            {
                // Drops only trailing blank or whitespace-only lines: "a", "", "b", "", " "
                // becomes "a", "", "b".
                lines = lines.Reverse().SkipWhile(string.IsNullOrWhiteSpace).Reverse().ToArray();
            }

            return lines;
        }

        /// <summary>
        /// Formats the specified GPL sources and returns true if they are the same.
        /// </summary>
        /// <seealso cref="IGplFormatter.AreEqual(string, string)"/>
        public bool AreEqual(string source1, string source2)
        {
            // Trailing whitespace is cut before formatting, so differences only at the end of
            // either source do not count; a null source throws here.
            source1 = source1.TrimEnd();
            source2 = source2.TrimEnd();

            GplSyntaxLanguage language = new GplSyntaxLanguage(languageService);
            ActiproSoftware.Text.Implementation.EditorDocument document = new ActiproSoftware.Text.Implementation.EditorDocument();
            document.Language = language;
            document.SetText(source1);

            ActiproSoftware.Text.ITextFormatter formatter = language.GetService<ActiproSoftware.Text.ITextFormatter>();
            ActiproSoftware.Text.TextPositionRange range = document.CurrentSnapshot.TextRangeToPositionRange(document.CurrentSnapshot.SnapshotRange);
            formatter.Format(document.CurrentSnapshot, ActiproSoftware.Text.TextPositionRange.CreateCollection(range, false), ActiproSoftware.Text.TextFormatMode.All);

            var result1 = document.CurrentSnapshot.Text;
            // Text before the first case-sensitive "Module", such as a header comment, is dropped;
            // when the index is 0 or -1 (not found), the text is kept whole.
            var idx1 = result1.IndexOf("Module");

            if (idx1 > 0)
            {
                result1 = result1.Substring(idx1);
            }

            // The same document and formatter are reused for the second source by replacing the
            // document's text.
            document.SetText(source2);

            range = document.CurrentSnapshot.TextRangeToPositionRange(document.CurrentSnapshot.SnapshotRange);
            formatter.Format(document.CurrentSnapshot, ActiproSoftware.Text.TextPositionRange.CreateCollection(range, false), ActiproSoftware.Text.TextFormatMode.All);

            var result2 = document.CurrentSnapshot.Text;
            var idx2 = result2.IndexOf("Module");

            if (idx2 > 0)
            {
                result2 = result2.Substring(idx2);
            }            

            //Ignore differences because of case sensitive?
            return result1.ToLower() == result2.ToLower();
        }
    }
}
