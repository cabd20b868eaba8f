/*
 * Opening wizard step with a fixed title and with instruction and detail text chosen by the
 * caller, shown in the StepOverviewTemplate view.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepOverview : StepBase
    {
        public StepOverview(ILanguageService languageService, ILogService logService, string instructionsKey,
            string detailsKey) :
            base(languageService, logService, "StepOverviewTemplate")
        {
            // As the first step it offers no way back, and Next is enabled from the start.
            IsPreviousAvailable = false;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_Overview_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_Overview_TableOfContents_Title");
            Instructions = Translate(instructionsKey);
            Details = Translate(detailsKey);
        }
    }
}
