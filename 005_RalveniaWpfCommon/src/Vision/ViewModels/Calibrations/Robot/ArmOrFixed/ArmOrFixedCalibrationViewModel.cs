using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed
{
    /// <summary>
    /// View model for the arm or fixed camera tool calibration steps.
    /// </summary>
    /// <seealso cref="RobotToCameraCalibrationBase{ArmOrFixedCalibrationSettings}" />
    internal class ArmOrFixedCalibrationViewModel : RobotToCameraCalibrationBase<ArmOrFixedCalibrationSettings>
    {
        /// <summary>
        /// The log service.
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// The language service.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// The notification service.
        /// </summary>
        private readonly INotificationService notificationService;

        /// <summary>
        /// The communication service
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The robot communication service
        /// </summary>
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// Whether the manual calibration steps are currently selected.
        /// </summary>
        private bool manualCalibrationStepsSelected;

        /// <summary>
        /// The exclusive set of calibration steps for gripper calibration.
        /// </summary>
        private readonly List<StepBase> automatedCalibrationSteps;

        /// <summary>
        /// The exclusive set of calibration steps for manual calibration.
        /// </summary>
        private readonly List<StepBase> manualCalibrationSteps;

        /// <summary>
        /// Gets or sets the turn the vacuum on command.
        /// </summary>
        public DelegateCommand VacuumOnCommand { get; set; }

        /// <summary>
        /// Gets or sets the turn the vacuum off command.
        /// </summary>
        public DelegateCommand VacuumOffCommand { get; set; }

        /// <summary>
        /// Gets or sets the servo open position record command.
        /// </summary>
        public DelegateCommand ServoOpenRecord { get; set; }

        /// <summary>
        /// Gets or sets the servo close position record command.
        /// </summary>
        public DelegateCommand ServoCloseRecord { get; set; }

        /// <summary>
        /// Gets or sets the automatic calibration command.
        /// </summary>
        public ArmOrFixedCalibrationAutoCommand AutoCalibrateCommand { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArmOrFixedCalibrationViewModel" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="settingsService">The settings service.</param>
        /// <param name="visionPromptService">The prompt service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="robotCommService">The robot communication service.</param>
        /// <param name="camera">The calibration camera.</param>
        /// <param name="calibrationType">Type of the calibration.</param>
        public ArmOrFixedCalibrationViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService, ISettingsService settingsService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, RemoteCamera camera, PvCalibrationTypes calibrationType)
            : base(languageService, logService, settingsService, visionPromptService, communicationService, robotCommService, camera, calibrationType)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;

            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            this.Settings.PropertyChanged += this.Settings_PropertyChanged;

            // Both step lists are built before InitializeSteps runs, so they must exist here; a
            // later settings change swaps one list for the other inside CalibrationSteps.
            automatedCalibrationSteps = new List<StepBase>();
            manualCalibrationSteps = new List<StepBase>();

            // Commands are created before the steps because the automatic step is handed
            // AutoCalibrateCommand; reversing these two calls would pass it null.
            this.InitializeCommands();
            this.InitializeSteps();
        }

        /// <summary>
        /// Initializes the steps.
        /// </summary>
        private void InitializeSteps()
        {
            var robotConnect = new StepRobotConnect(this.languageService, this.logService, this.robotCommService);
            var selectCal = new StepSelectVisionTool(this.languageService, this.logService, this.Settings);
            var selectOptions = new StepSelectArmOrFixedOptions(this.languageService, this.logService);
            var teachPicture = new StepTeachPicturePosition(this.languageService, this.logService, this.robotCommService, this.Settings);
            this.CalibrationSteps.Add(robotConnect);
            this.CalibrationSteps.Add(selectCal);
            this.CalibrationSteps.Add(selectOptions);
            this.CalibrationSteps.Add(teachPicture);

            // The locate and align steps for the automatic path use index -1, so the align step
            // stores the taught pose as the pick position, not as a numbered calibration point.
            var locate0 = new StepLocateCalibrationTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, true, -1);
            var gripper0 = new StepAlignRobotWithTarget(this.languageService, this.logService, this.Settings, this.CalibrationData);
            var movedTaught0 = new StepMovePicturePosition(this.languageService, this.logService, this.robotCommService, this.Settings, false);
            var autoCalibrate = new StepAutomaticArmOrFixedCalibration(this.languageService, this.logService, this.CalibrationData, this.AutoCalibrateCommand);

            this.automatedCalibrationSteps.Add(locate0);
            this.automatedCalibrationSteps.Add(gripper0);
            this.automatedCalibrationSteps.Add(movedTaught0);
            this.automatedCalibrationSteps.Add(autoCalibrate);

            // The pointer sequence teaches points 1 to 4, one round each of align, return to the
            // picture position, locate, then move the target; the fourth round has no move step
            // after it.
            var locate1 = new StepLocateCalibrationTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, false, -1);
            // The index passed here is one-based; StepAlignRobotWithTarget stores it in
            // calibration slot index minus one, so 1 to 4 fill slots 0 to 3.
            var gripper1 = new StepAlignRobotWithTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, 1);
            var movedTaught1 = new StepMovePicturePosition(this.languageService, this.logService, this.robotCommService, this.Settings, true);
            var locateCurrent1 = new StepLocateCalibrationTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, false, 1);
            var movedTo1 = new StepMoveCalibrationTarget(this.languageService, this.logService, this.Settings);
            var gripper2 = new StepAlignRobotWithTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, 2);
            var movedTaught2 = new StepMovePicturePosition(this.languageService, this.logService, this.robotCommService, this.Settings, true);
            var locateCurrent2 = new StepLocateCalibrationTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, false, 2);
            var movedTo2 = new StepMoveCalibrationTarget(this.languageService, this.logService, this.Settings);
            var gripper3 = new StepAlignRobotWithTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, 3);
            var movedTaught3 = new StepMovePicturePosition(this.languageService, this.logService, this.robotCommService, this.Settings, true);
            var locateCurrent3 = new StepLocateCalibrationTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, false, 3);
            var movedTo3 = new StepMoveCalibrationTarget(this.languageService, this.logService, this.Settings);
            var gripper4 = new StepAlignRobotWithTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, 4);
            var movedTaught4 = new StepMovePicturePosition(this.languageService, this.logService, this.robotCommService, this.Settings, true);
            var locateCurrent4 = new StepLocateCalibrationTarget(this.languageService, this.logService, this.Settings, this.CalibrationData, false, 4);

            this.manualCalibrationSteps.Add(locate1);
            this.manualCalibrationSteps.Add(gripper1);
            this.manualCalibrationSteps.Add(movedTaught1);
            this.manualCalibrationSteps.Add(locateCurrent1);
            this.manualCalibrationSteps.Add(movedTo1);
            this.manualCalibrationSteps.Add(gripper2);
            this.manualCalibrationSteps.Add(movedTaught2);
            this.manualCalibrationSteps.Add(locateCurrent2);
            this.manualCalibrationSteps.Add(movedTo2);
            this.manualCalibrationSteps.Add(gripper3);
            this.manualCalibrationSteps.Add(movedTaught3);
            this.manualCalibrationSteps.Add(locateCurrent3);
            this.manualCalibrationSteps.Add(movedTo3);
            this.manualCalibrationSteps.Add(gripper4);
            this.manualCalibrationSteps.Add(movedTaught4);
            this.manualCalibrationSteps.Add(locateCurrent4);

            // The compute and complete instances are shared by both lists, so they always stay at
            // the end of whichever path is active.
            var compute = new StepComputeCalibration(this.languageService, this.logService, this.CalibrationData);
            var complete = new StepComplete(this.languageService, this.logService);

            this.automatedCalibrationSteps.Add(compute);
            this.automatedCalibrationSteps.Add(complete);
            this.manualCalibrationSteps.Add(compute);
            this.manualCalibrationSteps.Add(complete);

            // Pointer mode selects the manual list; every other gripper mode, including DigitalIO
            // and ServoGripper, selects the automatic list.
            if (this.Settings.GripperMode == ArmOrFixedCalibrationGripperMode.Pointer)
            {
                this.CalibrationSteps.AddRange(this.manualCalibrationSteps);
            }
            else
            {
                this.CalibrationSteps.AddRange(this.automatedCalibrationSteps);
            }

            // This flag must match the list added above, because UpdateCalibrationSteps relies on
            // it to know which list to remove.
            this.manualCalibrationStepsSelected =
                this.Settings.GripperMode == ArmOrFixedCalibrationGripperMode.Pointer;

            this.CurrentStep = this.CalibrationSteps.First();
        }

        /// <summary>
        /// Handles a setting being changed.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        private void OnUpdateUI(string settingName)
        {
            this.OnUpdateCommands();
            this.UpdateCalibrationSteps();
        }

        /// <summary>
        /// Updates the steps based on the selected gripper mode.
        /// </summary>
        private void UpdateCalibrationSteps()
        {
            var manualSelected = Settings.GripperMode == ArmOrFixedCalibrationGripperMode.Pointer;

            // Returning early when the mode has not switched keeps the steps from being added
            // twice on unrelated setting changes.
            if (this.manualCalibrationStepsSelected == manualSelected)
            {
                return;
            }

            this.manualCalibrationStepsSelected = manualSelected;

            // For example, changing from ServoGripper to Pointer removes the six automatic steps
            // and adds the eighteen manual ones after the first four common steps.
            var remove = this.manualCalibrationStepsSelected ? automatedCalibrationSteps : manualCalibrationSteps;
            var add = this.manualCalibrationStepsSelected ? manualCalibrationSteps : automatedCalibrationSteps;

            // Both lists hold the same compute and complete instances, so they are removed and
            // added back along with the rest of the list, which keeps them last.
            this.CalibrationSteps.RemoveRange(remove);
            this.CalibrationSteps.AddRange(add);
        }

        /// <summary>
        /// Called when to update the commands.
        /// </summary>
        protected override void OnUpdateCommands()
        {
            base.OnUpdateCommands();
            this.VacuumOnCommand?.RaiseCanExecuteChanged();
            this.VacuumOffCommand?.RaiseCanExecuteChanged();
            this.ServoOpenRecord?.RaiseCanExecuteChanged();
            this.ServoCloseRecord?.RaiseCanExecuteChanged();

            // AutoCalibrateCommand is a separate command type, so it is refreshed here along with
            // the delegate commands.
            this.AutoCalibrateCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Both vacuum commands share one guard, so they are enabled and disabled together.
            this.VacuumOnCommand = new DelegateCommand(this.OnVacuumOn, this.CanOnVaccum);
            this.VacuumOffCommand = new DelegateCommand(this.OnVacuumOff, this.CanOnVaccum);
            this.ServoOpenRecord = new DelegateCommand(this.OnServoOpenRecord, this.CanServoRecord);
            this.ServoCloseRecord = new DelegateCommand(this.OnServoCloseRecord, this.CanServoRecord);

            this.AutoCalibrateCommand = new ArmOrFixedCalibrationAutoCommand(this.logService, this.languageService,
                this.notificationService, this.communicationService, this.robotCommService, this.Settings,
                this.CalibrationData);

            this.AutoCalibrateCommand.PropertyChanged += this.AutoCalibrateCommand_PropertyChanged;
        }

        /// <summary>
        /// Vacuums can be changed.
        /// </summary>
        /// <returns></returns>
        private bool CanOnVaccum()
        {
            // This depends on the gripper mode as well as the connection, which is why a settings
            // change triggers OnUpdateCommands.
            return this.IsControllerConnected &&
                   Settings.GripperMode == ArmOrFixedCalibrationGripperMode.DigitalIO;
        }

        /// <summary>
        /// Turns the vacuum on.
        /// </summary>
        private void OnVacuumOn()
        {
            this.robotCommService.Signal(Settings.VacuumSignalNumber, true);
        }

        /// <summary>
        /// Turns the vacuum off.
        /// </summary>
        private void OnVacuumOff()
        {
            this.robotCommService.Signal(Settings.VacuumSignalNumber, false);
        }

        /// <summary>
        /// Can the servo record commands be used.
        /// </summary>
        /// <returns></returns>
        private bool CanServoRecord()
        {
            return this.IsControllerConnected &&
                   Settings.GripperMode == ArmOrFixedCalibrationGripperMode.ServoGripper;
        }

        /// <summary>
        /// Records the servo closed position.
        /// </summary>
        private void OnServoCloseRecord()
        {
            // The joint location arrives through a callback that may not run on the UI thread, so
            // the result is marshalled back with BeginInvoke before it touches Settings.
            Action<GplJointPosition> getRobotJ5Callback =
                jointPosition =>
                {
                    BeginInvoke(() => this.RobotJ5PositionRecorded(false, jointPosition));
                };

            this.robotCommService.GetRobotJointLocation(Settings.RobotNumber, getRobotJ5Callback);
        }

        /// <summary>
        /// Records the servo open position.
        /// </summary>
        private void OnServoOpenRecord()
        {
            Action<GplJointPosition> getRobotJ5Callback =
                jointPosition =>
                {
                    BeginInvoke(() => this.RobotJ5PositionRecorded(true, jointPosition));
                };

            this.robotCommService.GetRobotJointLocation(Settings.RobotNumber, getRobotJ5Callback);
        }

        /// <summary>
        /// Called when to Robot J5 position has been recorded.
        /// </summary>
        /// <param name="open">if set to <c>true</c> the open position was recorded, false for the close position.</param>
        /// <param name="jointPosition">Position of the joint.</param>
        private void RobotJ5PositionRecorded(bool open, GplJointPosition jointPosition)
        {
            // Readings with fewer than five joints are ignored and the stored servo position is
            // left unchanged; index 4 is the fifth joint.
            if (jointPosition.Length >= 5)
            {
                if (open)
                {
                    Settings.ServoOpenPosition = jointPosition[4];
                }
                else
                {
                    Settings.ServoClosePosition = jointPosition[4];
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the Settings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Settings can be raised from any thread; both the command refresh and the step list
            // change happen on the UI thread.
            BeginInvoke(() => this.OnUpdateUI(e.PropertyName));
        }

        /// <summary>
        /// Handles the PropertyChanged event of the AutoCalibrateCommand control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void AutoCalibrateCommand_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsRunning")
            {
                BeginInvoke(() => this.OnUpdateCommands());
            }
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
            // Each step is disposed once, even though the shared compute and complete steps sit in
            // both lists.
            foreach (var step in this.automatedCalibrationSteps)
            {
                step.Dispose();
            }
            this.automatedCalibrationSteps.Clear();

            // Disposing a step that is also in the other list calls Dispose on it a second time.
            foreach (var step in this.manualCalibrationSteps)
            {
                step.Dispose();
            }
            this.manualCalibrationSteps.Clear();

            base.Dispose(disposing);
        }
    }
}
