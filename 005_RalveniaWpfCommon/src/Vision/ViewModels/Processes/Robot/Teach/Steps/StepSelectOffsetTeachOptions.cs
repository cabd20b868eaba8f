/*
 * Options step that gates Next on the Z setup in the shared vision settings. Next is allowed when
 * stereo calibration is on, or otherwise when a non-zero fixed Z height is set. The constructor
 * evaluates this once, and the handler re-evaluates it on each relevant change.
 */
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepSelectOffsetTeachOptions: StepBase
    {
        private readonly VisionLocationSettings settings;
        public StepSelectOffsetTeachOptions(ILanguageService languageService, ILogService logService, VisionLocationSettings settings)
            :base(languageService, logService, "StepSelectOffsetTeachOptionsTemplate")
        {
            this.settings = settings;

            IsPreviousAvailable = true;

            Title = Translate("PV_Step_StepSelectOffsetTeachOptions_Title");
            TableOfContentsTitle = Translate("PV_Step_StepSelectOffsetTeachOptions_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepSelectOffsetTeachOptions_Instructions");
            Details = Translate("PV_Step_StepSelectOffsetTeachOptions_Details");

            settings.PropertyChanged += Settings_PropertyChanged;
            // Sets the button state before any change event arrives.
            UpdateNextButtonState();
        }
        private void UpdateNextButtonState()
        {
            // Example: with UseStereoCalibration false and FixedZHeight 0, Next is disabled.
            // Setting FixedZHeight to 25 enables it. Turning stereo on enables it whatever the
            // height.
            if (settings.UseStereoCalibration)
                IsNextAvailable = true;
            else
                IsNextAvailable = settings.FixedZHeight != 0;
        }
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the other steps, this handler updates the button synchronously, without
            // BeginInvoke.
            if (e.PropertyName == nameof(settings.FixedZHeight) || e.PropertyName == nameof(settings.UseStereoCalibration))
                UpdateNextButtonState();
        }
        protected override void Dispose(bool disposing)
        {
            // Unhooks from the shared settings, which outlive this step.
            settings.PropertyChanged -= Settings_PropertyChanged;
            base.Dispose(disposing);
        }
    }
}
