/*
 * Defines the single step of the calibration manager, showing the calibrations through the
 * StepViewCalibrationsTemplate view with texts looked up by translation keys.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Calibration.Steps
{
    /// <summary>
    /// View the calibrations
    /// </summary>
    internal class StepViewCalibrations : StepBase
    {
        public StepViewCalibrations(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepViewCalibrationsTemplate")
        {
            // Previous is off because this is the first and only step added by the calibration
            // manager, while Next stays on.
            IsPreviousAvailable = false;
            IsNextAvailable = true;
            Title = Translate("PV_Step_ViewCalibrations_Title");
            TableOfContentsTitle = Translate("PV_Step_ViewCalibrations_TableOfContents_Title");
            Instructions = Translate("PV_Step_ViewCalibrations_Instructions");
            Details = Translate("PV_Step_ViewCalibrations_Details");
        }
    }
}
