/*
 * Shows the final completion page with its translated title, table-of-contents title, instructions
 * and details, and leaves both Previous and Next enabled.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    // Defines the step for the completion page.
    class StepComplete : StepBase
    {
        public StepComplete(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepCompleteTemplate")
        {
            this.IsPreviousAvailable = true;
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_Complete_Title");
            // Uses a separate table-of-contents key, so the contents list can differ from the page
            // title.
            this.TableOfContentsTitle = Translate("PV_Step_Complete_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_Complete_Instructions");
            this.Details = Translate("PV_Step_Complete_Details");
        }
    }
}
