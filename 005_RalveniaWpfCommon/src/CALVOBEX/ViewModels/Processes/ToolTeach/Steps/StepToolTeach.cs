/*
 * Defines the single step of the tool-teach wizard, fixing its navigation flags and filling its
 * title, table-of-contents title, instructions and details from translation keys at construction.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.ToolTeach.Steps
{
    class StepToolTeach : StepBase
    {
        public StepToolTeach(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepToolTeachTemplate")
        {
            IsPreviousAvailable = false;
            // Next starts enabled here; the owning view model turns it off and re-enables it only
            // once the process reports completion.
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_StepToolTeach_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_StepToolTeach_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_StepToolTeach_Instructions");
            Details = Translate("CALVOBEX_Step_StepToolTeach_Details");
        }
    }
}
