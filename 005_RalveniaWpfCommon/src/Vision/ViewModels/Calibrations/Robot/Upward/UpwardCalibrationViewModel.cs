/*
 * View model for the upward camera calibration wizard, built on the shared robot-to-camera base
 * with the CameraUpward calibration type. The constructor first creates the vacuum commands and
 * the automatic calibration command, then builds the eight wizard steps, because the automatic
 * step takes that command and subscribes to it. Settings changes and changes to the command's
 * IsRunning are queued through BeginInvoke to refresh command availability. The vacuum commands
 * send the configured signal to the robot.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward.Steps;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward
{
    internal class UpwardCalibrationViewModel : RobotToCameraCalibrationBase<UpwardCalibrationSettings>
    {
        readonly ILogService logService;
        readonly ILanguageService languageService;
        readonly INotificationService notificationService;

        /// <summary>
        /// These are kept here as well as handed to the base, because the steps and the auto
        /// command are built from them in this class.
        /// </summary>
        readonly IVisionEngineClientService communicationService;
        readonly IRobotVisionCalibrationService robotCommService;

        public DelegateCommand VacuumOnCommand { get; set; }
        public DelegateCommand VacuumOffCommand { get; set; }
        /// <summary>
        /// IsRunning on this command is watched both here and by the automatic calibration step.
        /// </summary>
        public UpwardCalibrationAutoCommand AutoCalibrateCommand { get; set; }

        public UpwardCalibrationViewModel(ILanguageService languageService, ILogService logService, INotificationService notificationService, ISettingsService settingsService, IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, RemoteCamera camera) 
            : base(languageService, logService, settingsService, visionPromptService, communicationService, robotCommService, camera, PvCalibrationTypes.CameraUpward) 
        {
            this.languageService = languageService;
            this.logService = logService;
            this.notificationService = notificationService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            // Any settings change later refreshes all commands through OnUpdateUI.
            Settings.PropertyChanged += Settings_PropertyChanged;

            // Commands must be created first: InitializeSteps passes AutoCalibrateCommand to
            // StepAutomaticUpwardCalibration, whose constructor subscribes to its PropertyChanged
            // and would throw if the command were still null.
            InitializeCommands();
            InitializeSteps();
        }

        void InitializeSteps()
        {
            // Steps:

            var stepRobotConnect = new StepRobotConnect(languageService, logService, robotCommService);
            var stepSelectVisionTool = new StepSelectVisionTool(languageService, logService, Settings);

            var stepSelectUpwardOptions = new StepSelectUpwardOptions(languageService, logService);
            var stepTargetOnGripper = new StepTargetOnGripper(languageService, logService);

            var stepTeachPicturePosition = new StepTeachPicturePosition(languageService, logService, robotCommService, Settings);

            var stepAutomaticUpwardCalibration = new StepAutomaticUpwardCalibration(languageService, logService, CalibrationData, AutoCalibrateCommand);

            var stepComputeCalibration = new StepComputeCalibration(languageService, logService, CalibrationData);
            var stepComplete = new StepComplete(languageService, logService);

            // The order of adding is the order the wizard follows: connect, vision tool, options,
            // target on gripper, picture position, automatic run, compute, complete.
            CalibrationSteps.Add(stepRobotConnect);
            CalibrationSteps.Add(stepSelectVisionTool);

            CalibrationSteps.Add(stepSelectUpwardOptions);
            CalibrationSteps.Add(stepTargetOnGripper);

            CalibrationSteps.Add(stepTeachPicturePosition);

            CalibrationSteps.Add(stepAutomaticUpwardCalibration);

            CalibrationSteps.Add(stepComputeCalibration);
            CalibrationSteps.Add(stepComplete);

            // The wizard opens on the robot connection step.
            CurrentStep = CalibrationSteps.First();
        }

        void InitializeCommands()
        {
            // Both vacuum commands share one CanExecute test, so they are enabled together, and
            // only while the controller is connected.
            VacuumOnCommand = new DelegateCommand(OnVacuumOn, CanOnVaccum);
            VacuumOffCommand = new DelegateCommand(OnVacuumOff, CanOnVaccum);

            AutoCalibrateCommand = new UpwardCalibrationAutoCommand(logService, languageService, notificationService, communicationService, robotCommService, Settings, CalibrationData);
            AutoCalibrateCommand.PropertyChanged += AutoCalibrateCommand_PropertyChanged;
        }

        void OnUpdateUI()
        {
            OnUpdateCommands();
        }

        bool CanOnVaccum()
        {
            return IsControllerConnected;
        }

        void OnVacuumOn()
        {
            // The signal number is read from Settings on every call, so a changed
            // VacuumSignalNumber applies to the next command.
            robotCommService.Signal(Settings.VacuumSignalNumber, true);
        }

        void OnVacuumOff()
        {
            robotCommService.Signal(Settings.VacuumSignalNumber, false);
        }

        void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The property name is not checked; every settings change triggers the refresh.
            BeginInvoke(() => { OnUpdateUI(); });
        }

        void AutoCalibrateCommand_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only running-state changes trigger a refresh, so command availability is
            // re-evaluated when a run starts or ends.
            if (e.PropertyName == nameof(UpwardCalibrationAutoCommand.IsRunning))
            {
                BeginInvoke(() =>
                {
                    OnUpdateCommands();
                });
            }
        }
    }
}
