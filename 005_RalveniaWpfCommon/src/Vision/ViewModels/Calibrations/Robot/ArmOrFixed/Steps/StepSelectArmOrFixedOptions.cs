using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed.Steps
{
    /// <summary>
    /// Step to select settings for an arm or fixed robot to camera calibration
    /// </summary>
    /// <seealso cref="StepBase" />
    internal class StepSelectArmOrFixedOptions : StepBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StepSelectArmOrFixedOptions"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public StepSelectArmOrFixedOptions(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepSelectArmOrFixedOptionsTemplate")
        {
            // This step contains only options, so both navigation buttons are enabled from the
            // start.
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = this.Translate("PV_Step_SelectArmOrFixedOptions_Title");
            TableOfContentsTitle = this.Translate("PV_Step_SelectArmOrFixedOptions_TableOfContents_Title");
            Instructions = this.Translate("PV_Step_SelectArmOrFixedOptions_Instructions");
            Details = this.Translate("PV_Step_SelectArmOrFixedOptions_Details");
        }
    }
}
