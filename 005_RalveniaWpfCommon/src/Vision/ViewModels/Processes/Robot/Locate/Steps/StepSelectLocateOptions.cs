/*
 * Wizard step that gates Next on the location settings. With stereo calibration outside fixed-Z
 * mode, Next is always enabled. In every other case a non-zero FixedZHeight is required. The rule
 * is checked once in the constructor and again on each change to one of the three properties
 * involved. The check runs at once, without BeginInvoke.
 */
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Locate.Steps
{
    internal class StepSelectLocateOptions : StepBase
    {
        private readonly VisionLocationSettings settings;

        public StepSelectLocateOptions(ILanguageService languageService, ILogService logService, VisionLocationSettings settings)
            : base(languageService, logService, "StepSelectLocateOptionsTemplate")
        {
            this.settings = settings;
            IsPreviousAvailable = true;

            Title = Translate("PV_Step_StepSelectLocateOptions_Title");
            TableOfContentsTitle = Translate("PV_Step_StepSelectLocateOptions_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepSelectLocateOptions_Instructions");
            Details = Translate("PV_Step_StepSelectLocateOptions_Details");

            this.settings.PropertyChanged += Settings_PropertyChanged;

            UpdateNextButtonState();
        }

        /// <summary>
        /// Examples: stereo on and fixed-Z mode off gives Next enabled even with height 0. Stereo
        /// on, fixed-Z mode on and height 0 gives Next disabled. Stereo off and height 25 gives
        /// Next enabled. The comparison is an exact != 0.
        /// </summary>
        private void UpdateNextButtonState()
        {
            if (settings.UseStereoCalibration && !settings.IsStereoFixedZMode)
            {
                IsNextAvailable = true;
            }
            else
            {
                IsNextAvailable = settings.FixedZHeight != 0;
            }
        }

        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these three properties can change the outcome; other settings changes are
            // ignored.
            if (e.PropertyName == nameof(VisionLocationSettings.FixedZHeight) ||
                e.PropertyName == nameof(VisionLocationSettings.UseStereoCalibration) ||
                e.PropertyName == nameof(VisionLocationSettings.IsStereoFixedZMode))
            {
                UpdateNextButtonState();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Removes the handler so the shared settings object stops calling into this step after
            // disposal.
            settings.PropertyChanged -= Settings_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
