using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach
{
    /// <summary>
    /// Guided wizard that either teaches a pick offset relative to a vision-located target or tests
    /// an offset already taught. The step list is a shared prefix followed by either the teach or
    /// the test tail, chosen by Settings.IsTeach.
    /// </summary>
    internal class OffsetTeachCalibrationViewModel : RobotToCameraCalibrationBase<OffsetTeachCalibrationSettings>
    {
        #region Member Variables

        // Services
        private readonly ILogService logService;
        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        // Calibration steps
        private readonly List<StepBase> teachSteps;
        private readonly List<StepBase> testSteps;
        /// <summary>
        /// Mode the current step list was built for. UpdateCalibrationSteps compares it with
        /// Settings.IsTeach so the tail is swapped only when the mode really changes.
        /// </summary>
        private bool isTeachModeSelected;
        /// <summary>
        /// Kept as a field so GetNextStep can loop back to it when the technician asks to keep
        /// testing.
        /// </summary>
        private StepTeachPicturePosition stepTeachPicturePosition;
        /// <summary>
        /// Kept as a field so GetNextStep can recognise it as the step that may loop back.
        /// </summary>
        private StepAskContinueTesting stepAskContinueTesting;

        #endregion

        #region Public Properties

        /// <summary>
        /// The command that runs the auto locate and teach functions.
        /// </summary>
        public OffsetTeachLocateAutoCommand AutoLocateCommand { get; set; }

        /// <summary>
        /// The command that moves the robot to the calculated taught target pose.
        /// </summary>
        public DelegateCommand MoveTargetLocationCommand { get; set; }
        
        /// <summary>
        /// The command that moves the robot to the calculated taught target pose and approach.
        /// </summary>
        public DelegateCommand DepartTargetLocationCommand { get; set; }

        /// <summary>
        /// The command that records the robot J5 open position.
        /// </summary>
        public DelegateCommand RecordJ5OpenPositionCommand { get; set; }

        /// <summary>
        /// The command that records the user taught pick position.
        /// </summary>
        public DelegateCommand RecordPickPositionCommand { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OffsetTeachCalibrationViewModel(ILanguageService languageService,
                                               ILogService logService,
                                               ISettingsService settingsService,
                                               IVisionPromptService visionPromptService,
                                               IVisionEngineClientService communicationService,
                                               IRobotVisionCalibrationService robotCommService,
                                               RemoteCamera camera)
            : base(languageService, logService, settingsService, visionPromptService, communicationService, robotCommService, camera, PvCalibrationTypes.TeachOffset)
        {
            // Initialize member variables
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            // Subscribed before the steps are built. Any settings change, including the teach or
            // test choice made in the options step, reaches OnUpdateUI on the dispatcher.
            this.Settings.PropertyChanged += Settings_PropertyChanged;
            this.teachSteps = new List<StepBase>();
            this.testSteps = new List<StepBase>();

            // Commands must exist before the steps, because StepAutomaticTeachLocation receives
            // AutoLocateCommand in its constructor.
            InitializeCommands();
            InitializeSteps();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize the commands to be used on this view model.
        /// </summary>
        private void InitializeCommands()
        {
            this.AutoLocateCommand = new OffsetTeachLocateAutoCommand(logService, languageService, communicationService, robotCommService, Settings);
            this.AutoLocateCommand.PropertyChanged += AutoLocateCommand_PropertyChanged;

            this.MoveTargetLocationCommand = new DelegateCommand(OnMoveTargetLocation, CanMoveTargetLocation);
            this.DepartTargetLocationCommand = new DelegateCommand(OnDepartTargetLocation, CanMoveTargetLocation);
            this.RecordJ5OpenPositionCommand = new DelegateCommand(OnRecordJ5OpenPosition, CanRecordJ5Position);
            this.RecordPickPositionCommand = new DelegateCommand(OnRecordPickPosition, CanRecordPickPosition);
        }

        /// <summary>
        /// Initialize the calibration steps to be used on this view model.
        /// </summary>
        private void InitializeSteps()
        {
            StepRobotConnect stepConnect = new StepRobotConnect(languageService, logService, robotCommService);
            StepSelectVisionTool stepSelectTool = new StepSelectVisionTool(languageService, logService, Settings);
            StepSelectOffsetTeachOptions stepSelectTeachOptions = new StepSelectOffsetTeachOptions(languageService, logService);
            // Built here and not as a local, because GetNextStep returns it to restart a test
            // cycle.
            stepTeachPicturePosition = new StepTeachPicturePosition(languageService, logService, robotCommService, Settings);
            StepAutomaticTeachLocation stepAutomaticTeachLocation = new StepAutomaticTeachLocation(languageService, logService, Settings, AutoLocateCommand);
            StepAlignRobotToPick stepAlignRobotWithPick = new StepAlignRobotToPick(languageService, logService, Settings);
            // Both step lists hold this same instance, so the teach and test tails share its
            // state.
            StepMovePicturePosition stepMovePicturePosition = new StepMovePicturePosition(languageService, logService, robotCommService, Settings, false);
            StepMoveToTargetPosition stepMoveToTargetPosition = new StepMoveToTargetPosition(languageService, logService);
            StepApproachTargetPosition stepApproachTargetPosition = new StepApproachTargetPosition(languageService, logService);
            stepAskContinueTesting = new StepAskContinueTesting(languageService, logService);
            StepOffsetTeachComplete stepComplete = new StepOffsetTeachComplete(languageService, logService, Settings);

            // Common steps
            CalibrationSteps.Add(stepConnect);
            CalibrationSteps.Add(stepSelectTool);
            CalibrationSteps.Add(stepSelectTeachOptions);
            CalibrationSteps.Add(stepTeachPicturePosition);
            CalibrationSteps.Add(stepAutomaticTeachLocation);

            // Teach steps
            teachSteps.Add(stepAlignRobotWithPick);
            // The approach step is shared by both tails. The robot departs from the taught pose
            // before returning to the picture position.
            teachSteps.Add(stepApproachTargetPosition);
            teachSteps.Add(stepMovePicturePosition);
            teachSteps.Add(stepComplete);

            // Test steps
            testSteps.Add(stepMoveToTargetPosition);
            testSteps.Add(stepApproachTargetPosition);
            testSteps.Add(stepMovePicturePosition);
            // Placed before the completion step. Answering "continue" makes GetNextStep jump back
            // to the picture position instead of finishing.
            testSteps.Add(stepAskContinueTesting);
            testSteps.Add(stepComplete);

            // The initial tail follows the persisted mode. isTeachModeSelected records it so a
            // later switch removes the right list.
            if (Settings.IsTeach)
                CalibrationSteps.AddRange(teachSteps);
            else
                CalibrationSteps.AddRange(testSteps);

            this.isTeachModeSelected = Settings.IsTeach;
            // The wizard always opens on the robot connection step, whatever the mode.
            CurrentStep = CalibrationSteps.First();
        }

        /// <summary>
        /// CAlled when the UI needs to be updated.
        /// </summary>
        private void OnUpdateUI(string settingName)
        {
            // Command states are refreshed on every settings change, because their CanExecute
            // checks read settings such as IsVisionTargetPositionDefined.
            this.OnUpdateCommands();

            this.UpdateCalibrationSteps();
        }

        /// <summary>
        /// Updates the calibration steps based on the selected calibration mode.
        /// </summary>
        private void UpdateCalibrationSteps()
        {
            // Returns early for changes unrelated to the mode. Without this check, every settings
            // change would remove and re-add the tail.
            if (isTeachModeSelected == Settings.IsTeach)
                return;

            // Update the field
            this.isTeachModeSelected = Settings.IsTeach;

            // Update the calibration steps
            List<StepBase> currStepList = Settings.IsTeach ? this.testSteps : this.teachSteps;
            // The list removed is the one for the previous mode. Because exactly one tail is
            // present at a time, the new tail always lands after the five common steps.
            List<StepBase> newStepList = Settings.IsTeach ? this.teachSteps : this.testSteps;
            CalibrationSteps.RemoveRange(currStepList);
            CalibrationSteps.AddRange(newStepList);
        }

        /// <summary>
        /// Called in order to determine whether the target position can be moved to or not.
        /// </summary>
        private bool CanMoveTargetLocation()
        {
            return Settings.IsVisionTargetPositionDefined;
        }

        /// <summary>
        /// Called in order to move the robot to the taught location.
        /// </summary>
        private void OnMoveTargetLocation()
        {
            // Sends the pose held in CurrentTaughtRobotPosition. That pose is set from the pick
            // position in teach mode or from target times offset in test mode.
            robotCommService.MoveLocation(Settings.CurrentTaughtRobotPosition);
        }

        /// <summary>
        /// Called in order to depart to the taught location.
        /// </summary>
        private void OnDepartTargetLocation()
        {
            // Uses the same pose as the move command. The approach clearance comes from ZClearance
            // and ToolZApproach, copied from settings when the pose was built.
            robotCommService.ApproachLocation(Settings.CurrentTaughtRobotPosition);
        }

        /// <summary>
        /// Called in order to determine whether the robot J5 position can be recorded.
        /// </summary>
        /// <returns></returns>
        private bool CanRecordJ5Position()
        {
            return IsControllerConnected;
        }

        /// <summary>
        /// Called in order to record the robot open J5 position.
        /// </summary>
        private void OnRecordJ5OpenPosition()
        {
            // The joint reading arrives by callback, possibly off the UI thread. It is marshalled
            // back before settings are written, because settings changes drive UI updates.
            Action<GplJointPosition> action = (GplJointPosition jointPosition) =>
            {
                BeginInvoke(new Action(() =>
                {
                    RobotJ5PositionRecorded(jointPosition);
                }));
            };
            this.robotCommService.GetRobotJointLocation(Settings.RobotNumber, action);
        }

        /// <summary>
        /// Handles the results of the J5 recording operation.
        /// </summary>
        /// <param name="jointPosition"></param>
        private void RobotJ5PositionRecorded(GplJointPosition jointPosition)
        {
            // Index 4 is the fifth joint, J5. Readings with fewer than five joints are ignored and
            // the previous J5OpenPosition is kept.
            if (jointPosition.Length >= 5)
            {
                // Update the corresponding parameters
                Settings.J5OpenPosition = jointPosition[4];
            }
        }

        /// <summary>
        /// Called in order to determine whether the robot J5 target position can be recorded.
        /// </summary>
        /// <returns></returns>
        private bool CanRecordPickPosition()
        {
            return robotCommService.IsConnected;
        }

        /// <summary>
        /// Called in order to record the pick position where the user plans to pick the part.
        /// </summary>
        private void OnRecordPickPosition()
        {
            // Same pattern as the J5 recording. The location callback is marshalled to the UI
            // thread before PickPosition is stored.
            Action<GplLocation> action = (GplLocation loc) =>
            {
                BeginInvoke(new Action(() =>
                {
                    RobotPositionRecorded(loc);
                }));
            };
            this.robotCommService.GetRobotLocation(Settings.RobotNumber, action);
        }

        /// <summary>
        /// Handles the results of the position recorded event.
        /// </summary>
        /// <param name="location"></param>
        private void RobotPositionRecorded(GplLocation location)
        {
            // Update the corresponding parameter
            Settings.PickPosition = location;
        }

        /// <summary>
        /// Called when a settings property value had changed.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Settings may change from background callbacks, so UI and step-list updates are
            // always queued to the dispatcher.
            BeginInvoke(new Action(() =>
            {
                OnUpdateUI(e.PropertyName);
            }));
        }

        /// <summary>
        /// Called when a property value has changed on this command.
        /// </summary>
        private void AutoLocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only running-state changes matter here. CanExecute for AutoLocateCommand depends on
            // IsRunning, which prevents a second locate while one is in progress.
            if (e.PropertyName == "IsRunning")
            {
                BeginInvoke(new Action(() =>
                {
                    OnUpdateCommands();
                }));
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Called to update the states of the available commands.
        /// </summary>
        protected override void OnUpdateCommands()
        {
            // Every command whose CanExecute reads settings or connection state is re-queried
            // here. A new command added to this class must also be raised here.
            base.OnUpdateCommands();
            AutoLocateCommand.RaiseCanExecuteChanged();
            MoveTargetLocationCommand.RaiseCanExecuteChanged();
            DepartTargetLocationCommand.RaiseCanExecuteChanged();
            RecordJ5OpenPositionCommand.RaiseCanExecuteChanged();
            RecordPickPositionCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Overridden to return the next available step.
        /// </summary>
        protected override StepBase GetNextStep()
        {
            // Loops a test cycle back to the picture position. In teach mode this step is never in
            // the list, so the base order always applies.
            if (CurrentStep == stepAskContinueTesting && Settings.ContinueTesting)
                return stepTeachPicturePosition;
            else
                return base.GetNextStep();
        }

        #endregion
    }
}
