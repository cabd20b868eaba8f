/*
 * Last step of the locate wizard: it shows translated completion text with both Next and Previous
 * enabled. It keeps no state and subscribes to nothing, so it has no Dispose override.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate.Steps
{
    internal class StepLocateComplete : StepBase
    {
        public StepLocateComplete(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepLocateCompleteTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("PV_Step_Complete_Title");
            TableOfContentsTitle = Translate("PV_Step_Complete_TableOfContents_Title");
            Instructions = Translate("PV_Step_Complete_Instructions");
            Details = Translate("PV_Step_Complete_Locate");
        }
    }
}
