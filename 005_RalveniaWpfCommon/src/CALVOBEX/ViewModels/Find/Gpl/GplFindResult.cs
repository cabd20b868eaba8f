/*
 * Holds one text match in a code file: the matched line, its 1-based line number, and the match's
 * absolute start offset and length within the file.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl
{
    public class GplFindResult : GplFindResultBase
    {
        public int StartOffset { get; private set; }
        public int Length { get; private set; }
        public int LineNumber { get; private set; }
        public override string LineText { get; }

        /// <summary>
        /// Passes true for the base flag that VisualDisplayFindResult names canChange.
        /// </summary>
        public GplFindResult(ILanguageService languageService, GplFindResultValidator gplFindResultValidator, GplProject project, GplFile file, string lineText, int startOffset, int length, int lineNumber) : base(languageService, gplFindResultValidator, project, file, true)
        {
            this.LineText = lineText;
            this.StartOffset = startOffset;
            this.Length = length;
            this.LineNumber = lineNumber;
        }
    }
}
