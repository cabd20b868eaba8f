using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    /// <summary>
    /// Step that runs the automatic locate. Next requires a located target, and both navigation
    /// buttons stay disabled while the locate runs.
    /// </summary>
    internal class StepAutomaticTeachLocation : Robot.Steps.StepBase
    {
        #region Member Variables

        // Settings 
        private readonly OffsetTeachCalibrationSettings settings;

        // Commands
        private readonly OffsetTeachLocateAutoCommand locateCommand;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepAutomaticTeachLocation(ILanguageService languageService,
                                          ILogService logService,
                                          OffsetTeachCalibrationSettings settings,
                                          OffsetTeachLocateAutoCommand locateCommand)
            : base(languageService, logService, "StepAutomaticTeachLocationTemplate")
        {
            // Intialize members
            this.settings = settings;
            this.locateCommand = locateCommand;
            this.IsPreviousAvailable = true;

            this.Title = Translate("PV_Step_AutomaticTeachLocation_Title");
            this.TableOfContentsTitle = Translate("PV_Step_AutomaticTeachLocation_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_AutomaticTeachLocation_Instructions");
            this.Details = Translate("PV_Step_AutomaticTeachLocation_Details");

            // The step tracks the command's IsRunning so it can re-enable navigation once the
            // background locate ends.
            this.locateCommand.PropertyChanged += LocateCommand_PropertyChanged;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when a property value is changed on the locate command.
        /// </summary>
        private void LocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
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
            // Requires both an idle command and a defined target. A failed locate leaves Next
            // disabled until a run succeeds.
            this.IsNextAvailable = !this.locateCommand.IsRunning && this.settings.IsVisionTargetPositionDefined;
            this.IsPreviousAvailable = !this.locateCommand.IsRunning;
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Called when this step is heading to be unselected.
        /// </summary>
        protected override void OnUnselected()
        {
            // Update the taught position for the robot if this is running in test mode
            if (this.settings.IsVisionTargetPositionDefined && this.settings.IsTest)
            {
                // Compute the taught robot position based on the vision target and offset
                GplTransform visionTarget = this.settings.VisionTargetPosition;
                GplTransform offset = this.settings.Offset;
                // In test mode the pose to move to is the located target composed with the stored
                // offset, in that order. Swapping the operands gives a different pose.
                GplTransform taughtRobotPosition = visionTarget * offset;
                // Recomputed on every exit from this step. Each test loop therefore uses the
                // latest located target.
                this.settings.CurrentTaughtRobotPosition = new GplLocation(taughtRobotPosition);
                this.settings.CurrentTaughtRobotPosition.ZClearance = this.settings.ApproachHeight;
                this.settings.CurrentTaughtRobotPosition.ToolZApproach = this.settings.ToolZApproach;
            }
        }

        /// <summary>
        /// Called to dispose all resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.locateCommand.PropertyChanged -= LocateCommand_PropertyChanged;

            base.Dispose(disposing);
        }

        #endregion
    }
}
