/*
 * Describes one match found by a search: its project and file, the start offset and length of the
 * match, its line number and the text of that line. Every member except Project is fixed by the
 * constructor. SourceName is worked out again on every read.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// A result from a find string
    /// </summary>
    public class FindResult
    {
        private readonly ILanguageService languageService;
        public GplProject Project { get; set; }
        public GplFile File { get; private set; }
        /// <summary>
        /// Looked up through the language service from Project.Source on each access, so it throws
        /// NullReferenceException while Project is null.
        /// </summary>
        public string SourceName => languageService.GetLanguageText(this.Project.Source);
        public int StartOffset { get; private set; }
        public int Length { get; private set; }
        public int LineNumber { get; private set; }
        public string LineText { get; private set; }

        public FindResult(ILanguageService languageService, GplProject project, GplFile file, string lineText, int startOffset, int length, int lineNumber)
        {
            this.languageService = languageService;
            Project = project;
            File = file;
            LineText = lineText;
            StartOffset = startOffset;
            Length = length;
            LineNumber = lineNumber;
        }
    }
}
