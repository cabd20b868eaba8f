/*
 * Defines three stereoscopic calibration steps that set their Previous and Next buttons from a
 * process command or a settings object. Each step attaches its handler in its constructor and
 * passes state refreshes to the base BeginInvoke. The automatic calibration step allows Next only
 * once calibration is done and not running. On dispose it raises the abort flag and detaches its
 * handler. The options step disables both buttons while the default vision project is configuring.
 * The vision tool step allows Next when the default process is chosen or all four tool and process
 * selections are set.
 */
using System.ComponentModel;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Common.Communication.Vision;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Processes.Vision.Stereoscopic;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Stereoscopic.Steps
{
    // Defines the step that runs the automatic stereoscopic calibration.
    class StepAutomaticStereoscopicCalibration : StepBase
    {
        private readonly StereoscopicCalibrationProcess process;

        public StepAutomaticStereoscopicCalibration(ILanguageService languageService, ILogService logService, StereoscopicCalibrationProcess process) :
                                        base(languageService, logService, "StepAutomaticStereoscopicCalibrationTemplate")
        {
            this.process = process;

            // Next is not set here; UpdateStates sets it once the command reports a change.
            this.IsPreviousAvailable = true;

            this.Title = Translate("PV_Step_StereoscopicCalibration_Title");
            this.TableOfContentsTitle = Translate("PV_Step_StereoscopicCalibration_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_StereoscopicCalibration_Instructions");
            this.Details = Translate("PV_Step_StereoscopicCalibration_Details");

            // Subscribed in the constructor rather than in OnSelected, so command state is tracked
            // even while another step is shown; the handler is detached in Dispose.
            this.process.AutoCalibrateCommand.PropertyChanged += Command_PropertyChanged;
        }

        void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsRunning and IsCalibrated trigger a refresh.
            if (e.PropertyName == "IsRunning" || e.PropertyName == "IsCalibrated")
                this.BeginInvoke(() => UpdateStates());
        }

        private void UpdateStates()
        {
            var command = this.process.AutoCalibrateCommand;

            // For example, IsCalibrated true while IsRunning is still true gives Next disabled;
            // both flags must settle before Next is allowed.
            this.IsNextAvailable = !command.IsRunning && command.IsCalibrated;
            this.IsPreviousAvailable = !command.IsRunning;
        }

        protected override void Dispose(bool disposing)
        {
            // Sets the command's AbortCalibration flag before detaching the handler and disposing
            // the base.
            this.process.AutoCalibrateCommand.AbortCalibration = true;
            this.process.AutoCalibrateCommand.PropertyChanged -= Command_PropertyChanged;
            base.Dispose(disposing);
        }
    }

    class StepSelectStereoscopicOptions : StepBase
    {
        private readonly StereoscopicCalibrationProcess process;

        public StepSelectStereoscopicOptions(ILanguageService languageService, ILogService logService, StereoscopicCalibrationProcess process) :
                                          base(languageService, logService, "StepSelectStereoscopicOptionsTemplate")
        {
            this.process = process;

            // Both buttons start disabled; OnSelected refreshes them from IsConfiguring.
            this.IsPreviousAvailable = false;
            this.IsNextAvailable = false;

            this.Title = Translate("PV_Step_SelectStereoscopicOptions_Title");
            this.TableOfContentsTitle = Translate("PV_Step_SelectStereoscopicOptions_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_SelectStereoscopicOptions_Instructions");
            this.Details = Translate("PV_Step_SelectStereoscopicOptions_Details");

            process.GenerateDefaultVisionProjectCommand.PropertyChanged += GenerateDefaultVisionProjectCommand_PropertyChanged;
        }

        /// <summary>
        /// Any property change on the command triggers a refresh, not only IsConfiguring.
        /// </summary>
        void GenerateDefaultVisionProjectCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.BeginInvoke(() => UpdateStates());
        }

        protected override void OnSelected()
        {
            // The refresh is deferred through BeginInvoke, unlike StepSelectStereoVisionTool,
            // which updates directly on selection.
            this.BeginInvoke(() => UpdateStates());

            base.OnSelected();
        }

        private void UpdateStates()
        {
            // Both buttons are disabled exactly while the default project is being configured.
            this.IsNextAvailable = !this.process.GenerateDefaultVisionProjectCommand.IsConfiguring;
            this.IsPreviousAvailable = !this.process.GenerateDefaultVisionProjectCommand.IsConfiguring;
        }
    }

    class StepSelectStereoVisionTool : StepBase
    {
        private readonly StereoscopicCalibrationSettings settings;

        public StepSelectStereoVisionTool(ILanguageService languageService, ILogService logService, StereoscopicCalibrationSettings settings) :
                                          base(languageService, logService, "StepSelectStereoVisionToolTemplate")
        {
            this.settings = settings;

            // Next is left to UpdateStates, which OnSelected calls on entry.
            this.IsPreviousAvailable = true;

            this.Title = Translate("PV_Step_SelectVisionTool_Title");
            this.Instructions = Translate("PV_Step_SelectVisionTool_Instructions");
            this.Details = Translate("PV_Step_SelectVisionTool_StereoDetails");

            settings.PropertyChanged += Settings_PropertyChanged;
        }

        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these five settings affect the Next rule, so other changes are ignored.
            if (e.PropertyName == "VisionTool" || e.PropertyName == "VisionProcess" || e.PropertyName == "SharpnessTool" || e.PropertyName == "SharpnessProcess" || e.PropertyName == "UseDefaultVisionProcess")
                this.BeginInvoke(() => UpdateStates());
        }

        private void UpdateStates()
        {
            // For example, with UseDefaultVisionProcess false and SharpnessProcess null, Next
            // stays disabled even if the other three are set; Previous is never changed here.
            this.IsNextAvailable = this.settings.UseDefaultVisionProcess || (this.settings.VisionTool != null && this.settings.VisionProcess != null && this.settings.SharpnessTool != null && this.settings.SharpnessProcess != null);
        }

        protected override void OnSelected()
        {
            // Called directly, so the button state is correct as soon as the step is entered.
            this.UpdateStates();

            base.OnSelected();
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches from the settings object, which outlives this step.
            this.settings.PropertyChanged -= Settings_PropertyChanged;
            base.Dispose(disposing);
        }
    }

}
