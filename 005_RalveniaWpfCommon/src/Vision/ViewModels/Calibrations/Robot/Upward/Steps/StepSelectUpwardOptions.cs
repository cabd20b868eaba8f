/*
 * Wizard step that only shows translated texts for choosing the upward calibration options; both
 * Previous and Next are enabled from the start, and nothing in it turns them off.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward.Steps
{
    /// <summary>
    /// Step 3: select the upward calibration options.
    /// </summary>
    internal class StepSelectUpwardOptions : StepBase
    {
        public StepSelectUpwardOptions(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepSelectUpwardOptionsTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            // Title and TableOfContentsTitle use different translation keys, so they can show
            // different texts.
            Title = Translate("PV_Step_SelectUpwardOptions_Title");
            TableOfContentsTitle = Translate("PV_Step_SelectUpwardOptions_TableOfContents_Title");
            Instructions = Translate("PV_Step_SelectUpwardOptions_Instructions");
            Details = Translate("PV_Step_SelectUpwardOptions_Details");
        }
    }
}
