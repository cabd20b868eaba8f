/*
 * Wizard step where the user aligns the robot with the pick. It watches the shared settings, and
 * once a PickPosition is recorded it enables Next. It then builds CurrentTaughtRobotPosition from
 * that pick, using the configured approach height and tool Z approach. The handler added in the
 * constructor is removed in Dispose.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    internal class StepAlignRobotToPick : Robot.Steps.StepBase
    {
        #region Member Variables

        // Settings
        private readonly OffsetTeachCalibrationSettings calibrationSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepAlignRobotToPick(ILanguageService languageService,
                                    ILogService logService,
                                    OffsetTeachCalibrationSettings calibrationSettings)
            : base(languageService, logService, "StepAlignRobotWithPickTemplate")
        {
            // Initialize member variables
            this.calibrationSettings = calibrationSettings;
            // Back is set once here, while Next is set only by UpdateStates.
            this.IsPreviousAvailable = true;

            this.Title = Translate("PV_Step_AlignRobotWithPick_Title");
            this.TableOfContentsTitle = Translate("PV_Step_AlignRobotWithPick_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_AlignRobotWithPick_Instructions");
            this.Details = Translate("PV_Step_AlignRobotWithPick_Details");

            // Lets this step react to pick positions recorded elsewhere, such as by the view
            // model's record command.
            this.calibrationSettings.PropertyChanged += CalibrationSettings_PropertyChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when a calibration setting property value is changed.
        /// </summary>
        private void CalibrationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only PickPosition changes matter here, and other setting changes are ignored.
            if (e.PropertyName == nameof(this.calibrationSettings.PickPosition))
            {
                // The update is queued through BeginInvoke instead of running inline on the thread
                // that raised the change.
                BeginInvoke(new System.Action(() =>
                {
                    UpdateStates();
                }));
            }
        }

        /// <summary>
        /// Called in order to update the available states of this step.
        /// </summary>
        private void UpdateStates()
        {
            // A null PickPosition disables Next and leaves CurrentTaughtRobotPosition unchanged.
            this.IsNextAvailable = this.calibrationSettings.PickPosition != null;
            if (this.IsNextAvailable)
            {
                // Clearance and approach are set on the newly built location, not on PickPosition
                // itself.
                this.calibrationSettings.CurrentTaughtRobotPosition = new GplLocation(this.calibrationSettings.PickPosition);
                this.calibrationSettings.CurrentTaughtRobotPosition.ZClearance = this.calibrationSettings.ApproachHeight;
                this.calibrationSettings.CurrentTaughtRobotPosition.ToolZApproach = this.calibrationSettings.ToolZApproach;
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Overridden to dispose all resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Removing the handler stops the shared settings object from calling into this step
            // after disposal.
            this.calibrationSettings.PropertyChanged -= CalibrationSettings_PropertyChanged;

            base.Dispose(disposing);
        }

        #endregion
    }
}
