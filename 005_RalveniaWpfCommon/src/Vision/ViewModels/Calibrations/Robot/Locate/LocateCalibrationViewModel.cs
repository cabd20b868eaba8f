/*
 * Builds the robot locate calibration wizard. It creates the automatic locate command over the
 * shared Settings, then adds six steps in order from robot connection to completion and starts at
 * the first. Command availability stays current because commands are re-evaluated on the
 * dispatcher whenever any setting changes or the locate command's IsRunning changes.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate
{
	internal class LocateCalibrationViewModel : RobotToCameraCalibrationBase<LocateCalibrationSettings>
	{
		private readonly ILogService logService;
		private readonly ILanguageService languageService;
		private readonly IVisionEngineClientService communicationService;
		private readonly IRobotVisionCalibrationService robotCommService;

		public LocateAutoCommand AutoLocateCommand { get; set; }

		public LocateCalibrationViewModel(
			ILanguageService languageService,
			ILogService logService,
			ISettingsService settingsService,
			IVisionPromptService visionPromptService,
			IVisionEngineClientService communicationService,
			IRobotVisionCalibrationService robotCommService,
			RemoteCamera camera
			) : base(languageService, logService, settingsService, visionPromptService, communicationService, robotCommService, camera, PvCalibrationTypes.RoboticLocate)
		{
			this.languageService = languageService;
			this.logService = logService;
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;

			// Any settings property change triggers a command refresh, since the handler does not
			// filter by property name.
			Settings.PropertyChanged += Settings_PropertyChanged;

			// Commands must be created before steps, because StepAutomaticLocation receives
			// AutoLocateCommand and would otherwise get null.
			InitializeCommands();
			InitializeSteps();
		}

		private void InitializeCommands()
		{
			AutoLocateCommand = new LocateAutoCommand(logService, languageService, communicationService, robotCommService, Settings);
			AutoLocateCommand.PropertyChanged += AutoLocateCommand_PropertyChanged;
		}

		private void InitializeSteps()
		{
			var stepRobotConnect = new Robot.Steps.StepRobotConnect(languageService, logService, robotCommService);
			var stepSelectVisionTool = new Robot.Steps.StepSelectVisionTool(languageService, logService, Settings);
			var stepSelectLocateOptions = new Steps.StepSelectLocateOptions(languageService, logService);
			var stepTeachPicturePosition = new Robot.Steps.StepTeachPicturePosition(languageService, logService, robotCommService, Settings);
			var stepLocate = new Locate.Steps.StepAutomaticLocation(languageService, logService, Settings, AutoLocateCommand);
			var stepComplete = new Locate.Steps.StepLocateComplete(languageService, logService);

			CalibrationSteps.Add(stepRobotConnect);
			CalibrationSteps.Add(stepSelectVisionTool);
			CalibrationSteps.Add(stepSelectLocateOptions);
			CalibrationSteps.Add(stepTeachPicturePosition);
			CalibrationSteps.Add(stepLocate);
			CalibrationSteps.Add(stepComplete);

			// The wizard opens on the robot connection step.
			CurrentStep = CalibrationSteps.First();
		}

		private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Queued through BeginInvoke, so the refresh runs on the dispatcher rather than on
			// whichever thread changed the setting, such as the one running LocateAutoCommand.
			BeginInvoke(() => { OnUpdateCommands(); });
		}

		private void AutoLocateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsRunning is handled; besides the two connections, it is the state OnCanExecute
			// checks.
			if (e.PropertyName == nameof(LocateAutoCommand.IsRunning))
			{
				BeginInvoke(() => { OnUpdateCommands(); });
			}
		}

		/// <inheritdoc/>
		protected override void OnUpdateCommands()
		{
			base.OnUpdateCommands();

			// Runs after the base refresh, so the locate command re-queries OnCanExecute together
			// with the base commands.
			AutoLocateCommand.RaiseCanExecuteChanged();
		}
	}
}
