/*
 * Wizard step in which the automatic upward calibration runs, with navigation gated on that run.
 * It listens for changes to the command's IsRunning and the data's AllPointsDefined. On either
 * change it queues UpdateStates through BeginInvoke, which recomputes whether Next and Previous
 * are enabled. Disposing the step requests an abort from the command and removes both handlers.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward.Steps
{
    /// <summary>
    /// Step 6: run the automatic upward calibration.
    /// </summary>
    internal class StepAutomaticUpwardCalibration : StepBase
    {
        readonly RobotToCameraCalibrationData calibrationData;
        readonly UpwardCalibrationAutoCommand calibrateCommand;

        public StepAutomaticUpwardCalibration(ILanguageService languageService, ILogService logService, RobotToCameraCalibrationData calibrationData, UpwardCalibrationAutoCommand calibrateCommand) 
            : base(languageService, logService, "StepAutomaticUpwardCalibrationTemplate")
        {
            this.calibrationData = calibrationData;
            this.calibrateCommand = calibrateCommand;

            // Previous starts enabled; Next stays at its base value until UpdateStates first runs
            // after a watched property changes.
            IsPreviousAvailable = true;

            Title = Translate("PV_Step_AutomaticArmOrFixedCalibration_TableOfContents_Title");
            TableOfContentsTitle = Translate("PV_Step_AutomaticArmOrFixedCalibration_TableOfContents_Title");
            Instructions = Translate("PV_Step_AutomaticArmOrFixedCalibration_Instructions");
            Details = Translate("PV_Step_AutomaticArmOrFixedCalibration_Details");

            // Do monitoring:

            this.calibrationData.PropertyChanged += CalibrationData_PropertyChanged;
            this.calibrateCommand.PropertyChanged += CalibrateCommand_PropertyChanged;
        }

        void CalibrateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property changes on the command are ignored, because only the running state
            // feeds into UpdateStates.
            if (e.PropertyName == nameof(UpwardCalibrationAutoCommand.IsRunning))
            {
                BeginInvoke(() => { UpdateStates(); });
            }
        }

        void CalibrationData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RobotToCameraCalibrationData.AllPointsDefined))
            {
                BeginInvoke(() => { UpdateStates(); });
            }
        }

        void UpdateStates()
        {
            // With IsRunning false and AllPointsDefined true, Next is enabled. While a run is in
            // progress, Next and Previous are both off.
            IsNextAvailable = !calibrateCommand.IsRunning && calibrationData.AllPointsDefined;
            IsPreviousAvailable = !calibrateCommand.IsRunning;
        }

        protected override void Dispose(bool disposing)
        {
            // Abort is requested before the handlers are removed, so a run still in progress is
            // told to stop when the step is disposed.
            calibrateCommand.AbortCalibration = true;

            calibrationData.PropertyChanged -= CalibrationData_PropertyChanged;
            calibrateCommand.PropertyChanged -= CalibrateCommand_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
