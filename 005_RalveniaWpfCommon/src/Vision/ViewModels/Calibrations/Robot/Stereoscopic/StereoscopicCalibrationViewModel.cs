/*
 * Drives the stereoscopic robot calibration wizard for one camera. It builds the ordered list of
 * steps, the automatic calibration command and a command that records the robot's J5 joint value
 * into the settings. Settings changes and the command's IsRunning changes both lead, via
 * BeginInvoke, to OnUpdateCommands, which refreshes the can-execute state of the base commands and
 * both commands here. Only FiducialLocator tools are offered for selection.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Errors;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic
{
	internal class StereoscopicCalibrationViewModel : RobotToCameraCalibrationBase<StereoscopicCalibrationSettings>
	{
		#region Enumerations

		private const int FrontFacingCamera = 1;
		private const int DownwardFacingCamera = 2;

		#endregion

		#region Fields

		private readonly ILogService logService;
		private readonly ILanguageService languageService;
		private readonly INotificationService notificationService;
		private readonly IVisionEngineClientService communicationService;
		private readonly IRobotVisionCalibrationService robotCommService;

		#endregion

		#region Properties

		public DelegateCommand RecordJ5OpenPositionCommand { get; set; }
    public StereoscopicCalibrationAutoCommand AutoCalibrateCommand { get; set; }

    #endregion

    #region Constructors

    public StereoscopicCalibrationViewModel(ILanguageService languageService, ILogService logService,
			INotificationService notificationService, Core.Settings.ISettingsService settingsService,
			IVisionPromptService visionPromptService, IVisionEngineClientService communicationService,
			IRobotVisionCalibrationService robotCommService, RemoteCamera camera)
			: base(languageService, logService, settingsService, visionPromptService,
				  communicationService, robotCommService, camera, PvCalibrationTypes.StereoscopicArm)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.notificationService = notificationService;
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;

			// Every settings property change, whatever its name, refreshes the commands.
			Settings.PropertyChanged += Settings_PropertyChanged;

      // Commands must exist before the steps, because the automatic calibration step subscribes to
      // AutoCalibrateCommand in its constructor and would otherwise receive null.
      InitializeCommands();
			InitializeSteps();
		}

		#endregion

		#region Methods

		protected override VisionToolInstance[] GetAvailableVisionTools(VisionProcess process)
		{
			// Filters the base list by exact type name, so a process without a FiducialLocator
			// yields an empty array.
			return base.GetAvailableVisionTools(process).Where(x => x.TypeName == "FiducialLocator").ToArray();
		}

    private void InitializeSteps()
    {
      // The image name embeds the camera number, so camera 2 gives
      // calibration_stereoscopic_setup_camera_2.png and one image file is needed per camera
      // number.
      StepSetup stepSetup = new StepSetup(languageService, logService)
      {
        ImageName = "calibration_stereoscopic_setup_camera_" +
          StringUtils.ToString(Settings.Camera.CameraNumber) + ".png",
      };

      // Previous is enabled explicitly because this step follows the setup step.
      StepRobotConnect stepRobotConnect
        = new StepRobotConnect(languageService, logService, robotCommService)
        {
          IsPreviousAvailable = true,
        };

      StepSelectVisionTool stepSelectTool
        = new StepSelectVisionTool(languageService, logService, Settings);

      StepSelectStereoscopicOptions stepSelectStereoscopicOptions
        = new StepSelectStereoscopicOptions(languageService, logService);

			StepTeachPicturePosition stepTeachPicturePosition
        = new StepTeachPicturePosition(languageService, logService, robotCommService, Settings);

      StepAutomaticStereoscopicCalibration automaticStereoscopicCalibration
        = new StepAutomaticStereoscopicCalibration(languageService, logService, AutoCalibrateCommand);

      StepComplete stepComplete
        = new StepComplete(languageService, logService);

      // Stereoscopic-specific detail texts replace the defaults set by these steps' constructors.
      stepTeachPicturePosition.Details = Translate("PV_Step_TeachPicturePosition_StereoscopicDetails");
      stepComplete.Details = Translate("PV_Step_Complete_StereoscopicDetails");

      // The order of these Add calls is the order of steps in CalibrationSteps, starting at the
      // setup step chosen as CurrentStep below.
      CalibrationSteps.Add(stepSetup);
      CalibrationSteps.Add(stepRobotConnect);
      CalibrationSteps.Add(stepSelectTool);
      CalibrationSteps.Add(stepSelectStereoscopicOptions);
			CalibrationSteps.Add(stepTeachPicturePosition);
      CalibrationSteps.Add(automaticStereoscopicCalibration);
      CalibrationSteps.Add(stepComplete);

      CurrentStep = CalibrationSteps.First();
    }

    private void InitializeCommands()
    {
      AutoCalibrateCommand = new StereoscopicCalibrationAutoCommand(logService, languageService,
        notificationService, communicationService, robotCommService, Settings);

      // Only IsRunning is relayed, and other command properties leave the command buttons
      // unchanged.
      AutoCalibrateCommand.PropertyChanged += AutoCalibrateCommand_PropertyChanged;

      RecordJ5OpenPositionCommand = new DelegateCommand(OnRecordJ5OpenPosition,
        CanRecordJ5Position);
    }

    private void OnUpdateUI()
		{
			OnUpdateCommands();
		}

    private bool CanRecordJ5Position()
    {
      // Recording is possible only while the robot controller is connected, and OnUpdateCommands
      // re-evaluates this.
      return IsControllerConnected;
    }

    private void OnRecordJ5OpenPosition()
    {
			// The joint location arrives through a callback, which is passed through BeginInvoke
			// before it touches Settings.
			Action<GplJointPosition> locationCallback = (jointPosition) =>
			{
				BeginInvoke(() =>
				{
					RobotJ5PositionRecorded(jointPosition);
				});
			};

			robotCommService.GetRobotJointLocation(Settings.RobotNumber, locationCallback);
		}

    private void RobotJ5PositionRecorded(GplJointPosition jointPosition)
    {
      // Index 4 is the fifth joint, J5, and a reply with fewer than five joints is ignored so
      // J5OpenPosition keeps its value.
      if (jointPosition.Length >= 5)
      {
        Settings.J5OpenPosition = jointPosition[4];
      }
    }

		private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			BeginInvoke(() =>
			{
				OnUpdateUI();
			});
		}

		private void AutoCalibrateCommand_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(AutoCalibrateCommand.IsRunning))
			{
				BeginInvoke(() =>
				{
					OnUpdateCommands();
				});
			}
		}

		protected override void OnUpdateCommands()
    {
      base.OnUpdateCommands();
      RecordJ5OpenPositionCommand.RaiseCanExecuteChanged();

			AutoCalibrateCommand.RaiseCanExecuteChanged();
		}

    #endregion
  }
}
