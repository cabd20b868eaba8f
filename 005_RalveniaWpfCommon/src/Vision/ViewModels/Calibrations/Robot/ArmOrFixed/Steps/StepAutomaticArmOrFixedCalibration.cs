using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed.Steps
{
    /// <summary>
    /// Step to automatically calibrate the arm or fixed robot to camera calibration tool.
    /// </summary>
    /// <seealso cref="StepBase" />
    internal class StepAutomaticArmOrFixedCalibration : StepBase
    {
        /// <summary>
        /// The calibration data
        /// </summary>
        private readonly RobotToCameraCalibrationData calibrationData;

        /// <summary>
        /// The calibrate command
        /// </summary>
        private readonly ArmOrFixedCalibrationAutoCommand calibrateCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepAutomaticArmOrFixedCalibration"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="calibrationData">The calibration data.</param>
        /// <param name="calibrateCommand">The calibrate command.</param>
        public StepAutomaticArmOrFixedCalibration(ILanguageService languageService, ILogService logService, RobotToCameraCalibrationData calibrationData, ArmOrFixedCalibrationAutoCommand calibrateCommand)
            : base(languageService, logService, "StepAutomaticArmOrFixedCalibrationTemplate")
        {
            this.calibrationData = calibrationData;
            this.calibrateCommand = calibrateCommand;

            IsPreviousAvailable = true;

            Title = this.Translate("PV_Step_AutomaticArmOrFixedCalibration_TableOfContents_Title");
            TableOfContentsTitle = this.Translate("PV_Step_AutomaticArmOrFixedCalibration_TableOfContents_Title");
            Instructions = this.Translate("PV_Step_AutomaticArmOrFixedCalibration_Instructions");
            Details = this.Translate("PV_Step_AutomaticArmOrFixedCalibration_Details");

            this.calibrationData.PropertyChanged += this.CalibrationData_PropertyChanged;
            this.calibrateCommand.PropertyChanged += this.CalibrateCommand_PropertyChanged;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the CalibrateCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void CalibrateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                BeginInvoke(() => this.UpdateStates());
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the CalibrationData control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void CalibrationData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AllPointsDefined")
            {
                BeginInvoke(() => this.UpdateStates());
            }
        }

        /// <summary>
        /// Updates the states.
        /// </summary>
        private void UpdateStates()
        {
            // Next opens only after a run has finished and every calibration point has been filled
            // in.
            IsNextAvailable = !calibrateCommand.IsRunning && calibrationData.AllPointsDefined;
            // Going back is blocked while a run is in progress, so the operator cannot leave the
            // step in the middle of a calibration.
            IsPreviousAvailable = !calibrateCommand.IsRunning;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged
        /// resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Leaving or closing the wizard requests that any automatic run in progress stop,
            // before the handlers are detached.
            this.calibrateCommand.AbortCalibration = true;
            this.calibrationData.PropertyChanged -= this.CalibrationData_PropertyChanged;
            this.calibrateCommand.PropertyChanged -= this.CalibrateCommand_PropertyChanged;

            base.Dispose(disposing);
        }
    }
}
