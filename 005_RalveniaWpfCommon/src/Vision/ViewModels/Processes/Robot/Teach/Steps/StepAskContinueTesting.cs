/*
 * Test-tail question step that asks whether to keep testing. The view model's GetNextStep checks
 * this exact instance. When ContinueTesting is set, it routes Next back to the picture-position
 * step. The buttons here stay enabled.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepAskContinueTesting : StepBase
    {
        public StepAskContinueTesting(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepAskContinueTestingTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("PV_Step_StepAskContinueTesting_Title");
            TableOfContentsTitle = Translate("PV_Step_StepAskContinueTesting_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepAskContinueTesting_Instructions");
            Details = Translate("PV_Step_StepAskContinueTesting_Details");
        }
    }
}
