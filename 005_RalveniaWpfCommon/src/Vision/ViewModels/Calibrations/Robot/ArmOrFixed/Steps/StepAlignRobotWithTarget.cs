using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed.Steps
{
    /// <summary>
    /// Step to align the robot with the target.
    /// </summary>
    /// <seealso cref="StepBase" />
    internal class StepAlignRobotWithTarget : StepBase
    {
        /// <summary>
        /// The calibration settings
        /// </summary>
        private readonly ArmOrFixedCalibrationSettings calibrationSettings;

        /// <summary>
        /// The calibration data
        /// </summary>
        private readonly RobotToCameraCalibrationData calibrationData;

        /// <summary>
        /// The step index;
        /// </summary>
        private readonly int stepIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepAlignRobotWithTarget" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="calibrationSettings">The calibration settings.</param>
        /// <param name="calibrationData">The calibration data.</param>
        /// <param name="stepIndex">Index of the step. -1 for the robot gripper position, 1..points for targets.</param>
        public StepAlignRobotWithTarget(ILanguageService languageService, ILogService logService, ArmOrFixedCalibrationSettings calibrationSettings, RobotToCameraCalibrationData calibrationData, int stepIndex = -1)
            : base(languageService, logService, "StepAlignRobotWithTargetTemplate")
        {
            this.calibrationSettings = calibrationSettings;
            this.calibrationData = calibrationData;
            this.stepIndex = stepIndex;

            IsPreviousAvailable = true;

            // A zero or negative index, such as the pick position step, uses the plain title;
            // positive indexes show the point number in the title.
            if (stepIndex <= 0)
            {
                Title = this.Translate("PV_Step_AlignRobotWithTarget_Title");
                TableOfContentsTitle = this.Translate("PV_Step_AlignRobotWithTarget_TableOfContents_Title");
            }
            else
            {
                Title = string.Format(Translate("PV_Step_AlignRobotWithTarget_TitleStep"), stepIndex);
                TableOfContentsTitle = string.Format(Translate("PV_Step_AlignRobotWithTarget_TableOfContents_Step"),
                    stepIndex);
            }
            Instructions = this.Translate("PV_Step_AlignRobotWithTarget_Instructions");
            Details = this.Translate("PV_Step_AlignRobotWithTarget_Details");

            // Next stays disabled until a position is taught, because UpdateStates runs only when
            // CurrentTaughtRobotPosition changes.
            this.calibrationSettings.PropertyChanged += this.CalibrationSettings_PropertyChanged;
        }

        /// <summary>
        /// Handles the PropertyChanged event of the CalibrationSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void CalibrationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentTaughtRobotPosition")
            {
                BeginInvoke(() => this.UpdateStates());
            }
        }

        /// <summary>
        /// Updates the states.
        /// </summary>
        private void UpdateStates()
        {
            IsNextAvailable = calibrationSettings.CurrentTaughtRobotPosition != null;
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
            this.calibrationSettings.PropertyChanged -= this.CalibrationSettings_PropertyChanged;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Called when this step has been selected.
        /// </summary>
        protected override void OnSelected()
        {
            // Clear the last taught position
            calibrationSettings.CurrentTaughtRobotPosition = null;

            // The shared taught position is cleared when the step is selected, so a pose left over
            // from an earlier step cannot enable Next or get saved for this point.
            base.OnSelected();
        }

        /// <summary>
        /// Called when this step is unselected.
        /// </summary>
        protected override void OnUnselected()
        {
            // Leaving the step before any position is taught, in either direction, stores nothing.
            if (calibrationSettings.CurrentTaughtRobotPosition != null)
            {
                // Index -1 stores the whole taught pose as PickPosition, while numbered steps
                // store only its translation as a calibration point.
                if (this.stepIndex == -1)
                {
                    // The pick position
                    calibrationSettings.PickPosition = calibrationSettings.CurrentTaughtRobotPosition;
                }
                else if (stepIndex >= 1 && stepIndex <= calibrationData.NumberOfPoints)
                {
                    // The other positions.
                    var location = new GplTransform(calibrationSettings.CurrentTaughtRobotPosition);

                    // In fixed mode the taught pose is moved into the picture position frame using
                    // the negated picture position transform; arm mode keeps the pose as taught.
                    if (calibrationSettings.CalibrationType == PvCalibrationTypes.CameraAboveRobot)
                    {
                        location = -(GplTransform)calibrationSettings.PicturePosition * location;
                    }

                    // Indexes outside 1 to NumberOfPoints are skipped; index 1 writes to slot 0.
                    calibrationData.SetRobotLocation(stepIndex - 1, location.X, location.Y, location.Z);
                }
            }

            base.OnUnselected();
        }
    }
}
