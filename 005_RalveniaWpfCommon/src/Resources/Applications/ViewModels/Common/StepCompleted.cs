/*
 * Defines the last wizard step. It shows the translated title, table-of-contents title,
 * instructions and details in the StepCompletedTemplate view, and holds no state beyond the
 * navigation flags its constructor sets once.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepCompleted : StepBase
    {
        public StepCompleted(ILanguageService languageService, ILogService logService) :
            base(languageService, logService, "StepCompletedTemplate")
        {
            // Going back is blocked once this step is reached, and Next stays enabled.
            IsPreviousAvailable = false;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_StepCompleted_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_StepCompleted_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_StepCompleted_Instructions");
            Details = Translate("CALVOBEX_Step_StepCompleted_Details");
        }
    }
}
