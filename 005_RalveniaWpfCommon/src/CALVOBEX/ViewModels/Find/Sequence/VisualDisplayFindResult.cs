/*
 * Holds one matching project data link of a visual display file, identified by the link's Guid and
 * its 1-based position in the file's link list.
 */
using System;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence
{
    public class VisualDisplayFindResult : GplFindResultBase
    {
        public int Length { get; private set; }
        public int LineNumber { get; private set; }
        public override string LineText { get; }
        public string SymbolType { get; private set; }
        public Guid SymbolIdentifier { get; private set; }
        public string OriginalSymbolName { get; set; }

        /// <summary>
        /// canChange defaults to false and is passed straight to the base.
        /// </summary>
        public VisualDisplayFindResult(ILanguageService languageService, GplFindResultValidator gplFindResultValidator, GplProject project, GplFile file, string lineText, string symbolType, Guid symbolIdentifier, int lineNumber, bool canChange = false) : base(languageService, gplFindResultValidator, project, file, canChange)
        {
            // The display text is prefixed with the translated type name; for example, type T and
            // data name A give "[T] A". SymbolType keeps the bare name.
            this.LineText = "[" + symbolType + "] " + lineText;
            this.SymbolType = symbolType;
            this.SymbolIdentifier = symbolIdentifier;
            this.LineNumber = lineNumber;
        }
    }
}
