using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using Ralvenia.Wpf.Common.Vision.ViewModels.Pendant;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot
{
	internal abstract class RobotToCameraCalibrationBase<T> : ViewModelBase, IStepProvider
		where T : RobotToCameraCalibrationSettings
	{
		private readonly IVisionPromptService visionPromptService;
		private readonly ILanguageService languageService;
		private readonly ILogService logService;
		private readonly IVisionEngineClientService communicationService;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly ISettingsService settingsService;

		private StepBase currentStep;

		private Window pendantWindow;
		private PendantViewModel pendantViewModel;

		#region Public Properties
		public Action<bool> Close { get; set; }

		public RobotToCameraCalibrationData CalibrationData { get; private set; }

		/// <summary>
		/// The current settings for the calibration.
		/// </summary>
		public T Settings { get; private set; }

		/// <summary>
		/// The ip address of the robot controller
		/// </summary>
		public string ControllerAddress
		{
			// Stored as a setting, so the address persists between sessions; a default is returned
			// when none is stored.
			get => settingsService.GetSetting("RobotControllerAddress", "192.168.0.1");
			set
			{
				// Writes the setting and raises the notification only when the value differs from
				// the stored one.
				if (ControllerAddress != value)
				{
					settingsService.UpdateSetting("RobotControllerAddress", value);
					OnPropertyChanged(nameof(ControllerAddress));
				}
			}
		}

		/// <summary>
		/// Flag that notifies anyone whether the IP Address is fixed.
		/// </summary>
		public bool IsIPAddressFixed { get; private set; }

		/// <summary>
		/// Flag that notifies anyone whether the IP Address can be edited.
		/// </summary>
		public bool CanEditControllerAddress => !IsControllerConnected && !IsRobotCommServiceRunning && !IsIPAddressFixed;

		/// <summary>
		/// Flag that notifies anyone whether the controller is connected.
		/// </summary>
		public bool IsControllerConnected => robotCommService.IsConnected;

		/// <summary>
		/// Flag that notifies anyone whether the robot service communication is running.
		/// </summary>
		public bool IsRobotCommServiceRunning => robotCommService.IsRunning;

		/// <summary>
		/// Speed at which the system should move
		/// </summary>
		public int SystemSpeed
		{
			get { return robotCommService.SystemSpeed; }
			set
			{
				// The speed is sent straight to the controller service; the getter reads back the
				// service value rather than a cached field.
				robotCommService.SetSystemSpeed(value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The list of all the calibration steps
		/// </summary>
		public ExtendedObservableCollection<StepBase> CalibrationSteps { get; set; }

		/// <summary>
		/// The calibration step that is currently in use
		/// </summary>
		public StepBase CurrentStep
		{
			get { return currentStep; }
			set
			{
				var previousStep = currentStep;
				// Unselect and Selected run only when the value really changes, and the old step
				// is always unselected before the new one is selected.
				if (UpdateValue(value, ref currentStep))
				{
					previousStep?.Unselect();
					currentStep?.Selected();
				}
			}
		}

		/// <summary>
		///  A collection of vision tools available for use
		/// </summary>
		public ExtendedObservableCollection<VisionToolInstance> AvailableVisionTools { get; set; }

		/// <summary>
		///  A collection of vision process available for use
		/// </summary>
		public ExtendedObservableCollection<VisionProcess> AvailableVisionProcesses { get; set; }

		/// <summary>
		/// A collection of all projects that are available for use
		/// </summary>
		public ExtendedObservableCollection<string> AvailableVisionProjects { get; set; }
		#endregion

		#region Command Properties
		/// <summary>
		/// Commands/Events for the connect robot controller
		/// </summary>
		public DelegateCommand ConnectRobotControllerCommand { get; set; }

		/// <summary>
		/// Commands/Events for the move picture position
		/// </summary>
		public DelegateCommand MovePicturePositionCommand { get; set; }

		/// <summary>
		/// Commands/Events for the calculate calibration position
		/// </summary>
		public DelegateCommand CalculateCalibrationCommand { get; set; }

		/// <summary>
		/// Commands/Events for recording the robot location
		/// </summary>
		public DelegateCommand RecordRobotPositionCommand { get; set; }

		/// <summary>
		/// Commands/Events for taking the picture position.
		/// </summary>
		public DelegateCommand TeachPicturePositionCommand { get; set; }

		/// <summary>
		/// Commands/Events for locating the vision target.
		/// </summary>
		public CommandBase LocateVisionPositionCommand { get; set; }

		/// <summary>
		/// Commands/Events for free the joints control for the robot.
		/// </summary>
		public DelegateCommand FreeJointsCommand { get; set; }

		/// <summary>
		/// Commands/Events for lock the joints control for the robot.
		/// </summary>
		public DelegateCommand LockJointsCommand { get; set; }

		/// <summary>
		/// Commands/Event for displaying the pendant
		/// </summary>
		public DelegateCommand PendantCommand { get; set; }

		/// <summary>
		/// Commands/Events for enabling the robot.
		/// </summary>
		public DelegateCommand EnableRobotCommand { get; set; }

		/// <summary>
		/// Commands/Events for disabling the robot.
		/// </summary>
		public DelegateCommand DisableRobotCommand { get; set; }

		/// <summary>
		/// Commands/Events for loading the project selected
		/// </summary>
		public DelegateCommand LoadVisionProjectCommand { get; set; }


		/// <summary>
		/// Commands/Events for closing the calibration
		/// </summary>
		public DelegateCommand CloseCommand { get; set; }

		/// <summary>
		/// Commands/Events for canceling the calibration
		/// </summary>
		public DelegateCommand CancelCommand { get; set; }

		/// <summary>
		/// Commands/Events for going to the previous step
		/// </summary>
		public DelegateCommand PreviousStepCommand { get; set; }

		/// <summary>
		/// Commands/Events for going to the next step
		/// </summary>
		public DelegateCommand NextStepCommand { get; set; }
		#endregion

		#region Constructors & Initialization
		protected RobotToCameraCalibrationBase(ILanguageService languageService, ILogService logService, ISettingsService settingsService, 
			IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService,
			RemoteCamera camera, PvCalibrationTypes calibrationType) :
			base(languageService, logService)
		{
			this.visionPromptService = visionPromptService;
			this.languageService = languageService;
			this.logService = logService;
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;
			this.settingsService = settingsService;

			// Set up the controller settings
			Settings = (T)Activator.CreateInstance(typeof(T), languageService, logService, settingsService);
			Settings.Camera = camera;
			Settings.CalibrationType = calibrationType;
			// The link number is 2 for an eye-mounted camera; for every other calibration type it
			// is -1.
			Settings.RobotLinkNumber = (calibrationType == PvCalibrationTypes.CameraOnRobot) ? 2 : -1;
			Settings.Initialize();
			Settings.PropertyChanged += Settings_PropertyChanged;

			// Set up the IP Address for connecting to the robot
			if (robotCommService.Helper.IsActive)
			{
				ControllerAddress = robotCommService.Helper.Handle.IPAddress;
			}
			IsIPAddressFixed = robotCommService.Helper.IsActive;

			// Initialize the calibration data
			CalibrationData = new RobotToCameraCalibrationData(languageService, logService);

			// Initialize the steps and collections
			CalibrationSteps = new ExtendedObservableCollection<StepBase>();
			AvailableVisionTools = new ExtendedObservableCollection<VisionToolInstance>();
			AvailableVisionProcesses = new ExtendedObservableCollection<VisionProcess>();
			AvailableVisionProjects = new ExtendedObservableCollection<string>();

			// Initialize all commands
			InitializeCommands();

			// Initialize the vision processes and vision tools based on the loaded project
			InitializeVisionProcesses();

			// Subscribe to the communication
			this.robotCommService.ErrorDetected += RobotCommService_ErrorDetected;
			this.robotCommService.PropertyChanged += RobotCommService_PropertyChanged;
			this.communicationService.PropertyChanged += CommunicationService_PropertyChanged;
		}

		/// <summary>
		/// Reading the picture position on connect fills Settings.PicturePosition, which enables
		/// MovePicturePositionCommand.
		/// </summary>
		protected virtual void OnRobotControllerConnected()
		{
			// Read the Calibration location from the service
			robotCommService.GetPicturePosition(Settings.Camera.CameraNumber, Settings.RobotNumber, OnPictureLocationRead);
		}

		/// <summary>
		/// Raises the connection-dependent properties and refreshes every command that depends on
		/// connection state.
		/// </summary>
		protected virtual void OnUpdateCommands()
		{
			OnPropertyChanged(nameof(IsControllerConnected));
			OnPropertyChanged(nameof(CanEditControllerAddress));
			OnPropertyChanged(nameof(IsRobotCommServiceRunning));

			ConnectRobotControllerCommand?.RaiseCanExecuteChanged();
			MovePicturePositionCommand?.RaiseCanExecuteChanged();
			CalculateCalibrationCommand?.RaiseCanExecuteChanged();
			RecordRobotPositionCommand?.RaiseCanExecuteChanged();
			TeachPicturePositionCommand?.RaiseCanExecuteChanged();
			LocateVisionPositionCommand?.RaiseCanExecuteChanged();
			FreeJointsCommand?.RaiseCanExecuteChanged();
			LockJointsCommand?.RaiseCanExecuteChanged();
			EnableRobotCommand?.RaiseCanExecuteChanged();
			DisableRobotCommand?.RaiseCanExecuteChanged();
			LoadVisionProjectCommand?.RaiseCanExecuteChanged();
		}

		private void OnUpdateRobotCalibration(RobotCalibrationUpdatedArguments args)
		{
			// A failed calibration clears the transformation but leaves RMS and MaxError at their
			// previous values.
			if (!args.IsCalibrated)
			{
				CalibrationData.CalibrationTransformation = null;
				return;
			}

			var gplTransform = new GplLocation
			{
				X = args.XOffset,
				Y = args.YOffset,
				Z = args.ZOffset,
				Roll = args.RollOffset
			};

			CalibrationData.CalibrationTransformation = gplTransform;
			CalibrationData.RMS = args.RMS;
			CalibrationData.MaxError = args.MaxError;
		}
		#endregion

		#region Abstract Method
		/// <summary>
		/// Handlers are removed first so that events raised during disconnect do not reach a
		/// half-disposed view model.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			robotCommService.ErrorDetected -= RobotCommService_ErrorDetected;
			robotCommService.PropertyChanged -= RobotCommService_PropertyChanged;
			communicationService.PropertyChanged -= CommunicationService_PropertyChanged;

			// Record the settings values
			Settings.Record();

			// Close the pendant
			ClosePendantDisplay(false);

			// Unselect the current step that is being used
			CurrentStep?.Unselect();

			// Clean up all steps
			foreach (var step in CalibrationSteps)
			{
				step.Dispose();
			}
			CalibrationSteps.Clear();

			// Disconnect from the robot controller
			Disconnect();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the first step when nothing is selected or the current step is not in the list,
		/// and null after the last step; null means the wizard is finished.
		/// </summary>
		protected virtual StepBase GetNextStep()
		{
			var firstStep = CalibrationSteps.FirstOrDefault();

			if (CurrentStep == null)
			{
				return firstStep;
			}

			var index = CalibrationSteps.IndexOf(CurrentStep);
			if (index < 0)
			{
				return firstStep;
			}
			if (index == (CalibrationSteps.Count - 1))
			{
				return null;
			}

			return CalibrationSteps[index + 1];
		}

		/// <summary>
		/// Never returns null while steps exist: at the first step, or with no valid selection, it
		/// stays on or returns to the first step.
		/// </summary>
		protected virtual StepBase GetPreviousStep()
		{
			var firstStep = CalibrationSteps.FirstOrDefault();

			if (CurrentStep == null)
			{
				return firstStep;
			}

			var index = CalibrationSteps.IndexOf(CurrentStep);
			if (index < 0)
			{
				return firstStep;
			}
			if (index == 0)
			{
				return firstStep;
			}

			return CalibrationSteps[index - 1];
		}

		/// <summary>
		/// Only tools whose VisionTool reports itself as linkable are offered.
		/// </summary>
		protected virtual VisionToolInstance[] GetAvailableVisionTools(VisionProcess process)
		{
			return process.VisionTools.Where(vt => vt.VisionTool.IsToolLinkable())
									.Select(vt => vt.VisionTool)
									.ToArray();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Initialize all commands
		/// </summary>
		private void InitializeCommands()
		{
			ConnectRobotControllerCommand = new DelegateCommand(OnConnectRobotController, () => !IsControllerConnected && !IsRobotCommServiceRunning);
			MovePicturePositionCommand = new DelegateCommand(OnMovePicturePosition, CanOnMovePicturePosition);
			CalculateCalibrationCommand = new DelegateCommand(OnCalculateCalibration, CanCalculateCalibration);
			RecordRobotPositionCommand = new DelegateCommand(OnRecordRobotPosition, CanRecordRobotPosition);
			TeachPicturePositionCommand = new DelegateCommand(OnTeachPicturePosition, () => IsControllerConnected);
			LocateVisionPositionCommand = new LocateVisionTargetCommand(logService, languageService, communicationService, Settings);
			FreeJointsCommand = new DelegateCommand(OnFreeJoints, () => IsControllerConnected);
			LockJointsCommand = new DelegateCommand(OnLockJoints, () => IsControllerConnected);
			PendantCommand = new DelegateCommand(OnPendant);
			EnableRobotCommand = new DelegateCommand(OnEnableRobot, () => IsControllerConnected);
			DisableRobotCommand = new DelegateCommand(OnDisableRobot, () => IsControllerConnected);
			LoadVisionProjectCommand = new DelegateCommand(OnLoadVisionProject, CanLoadVisionProject);
			CloseCommand = new DelegateCommand(OnClose);
			CancelCommand = new DelegateCommand(OnCancel);
			PreviousStepCommand = new DelegateCommand(OnPreviousStep);
			NextStepCommand = new DelegateCommand(OnNextStep);
		}

		/// <summary>
		/// Initializes the vision engine and get all vision processes
		/// </summary>
		private void InitializeVisionProcesses()
		{
			AvailableVisionProjects.Clear();
			AvailableVisionProcesses.Clear();

			AvailableVisionProjects.AddRange(communicationService.AvailableProjects);
			AvailableVisionProcesses.AddRange(communicationService.VisionProcesses);

			// Get the settings for the vision tool and vision process
			Settings.PropertyChanged -= Settings_PropertyChanged;
			Settings.VisionProject = communicationService.ActiveProjectName;
			Settings.VisionProcess = AvailableVisionProcesses.FirstOrDefault();
			Settings.PropertyChanged += Settings_PropertyChanged;

			InitializeVisionTools();
		}

		private void InitializeVisionTools()
		{
			AvailableVisionTools.Clear();

			var process = Settings.VisionProcess;
			if (process == null)
			{
				return;
			}
			// The first linkable tool is selected by default; it is null when the process has
			// none.
			var visionTools = GetAvailableVisionTools(process);
			AvailableVisionTools.AddRange(visionTools);

			Settings.VisionTool = AvailableVisionTools.FirstOrDefault();
		}

		private void OnPendant()
		{
			// Only one pendant window exists at a time; a second request brings the open one to
			// the front.
			if (pendantWindow != null)
			{
				pendantWindow.Focus();
				return;
			}

			// Create the pendant
			visionPromptService.CreatePendantDisplay(robotCommService.Helper, out pendantWindow, out pendantViewModel);
			pendantViewModel.Close = () => ClosePendantDisplay(false);
			pendantWindow.Closed += (o, e) => ClosePendantDisplay(true);
			pendantWindow.Show();
		}

		/// <summary>
		/// isClosing is true when called from the window's Closed event, so Close is not called a
		/// second time on a window that is already closing.
		/// </summary>
		private void ClosePendantDisplay(bool isClosing)
		{
			if (!isClosing)
			{
				pendantWindow?.Close();
			}

			pendantWindow = null;
			pendantViewModel?.Dispose();
			pendantViewModel = null;
		}

		private void OnClose()
		{
			Close?.Invoke(true);
		}

		private void OnCancel()
		{
			Close?.Invoke(false);
		}

		private void OnPreviousStep()
		{
			var step = GetPreviousStep();
			CurrentStep = step;
		}

		/// <summary>
		/// Past the last step GetNextStep returns null, so CurrentStep becomes null and the wizard
		/// closes as accepted.
		/// </summary>
		private void OnNextStep()
		{
			var step = GetNextStep();
			CurrentStep = step;
			if (step == null)
			{
				CloseCommand.Execute();
			}
		}

		private void OnConnectRobotController()
		{
			robotCommService.Connect(ControllerAddress);
		}

		private bool CanOnMovePicturePosition()
		{
			return IsControllerConnected && Settings.PicturePosition != null;
		}

		private void OnMovePicturePosition()
		{
			robotCommService.MovePicturePosition(Settings.Camera.CameraNumber);
		}

		private bool CanCalculateCalibration()
		{
			return IsControllerConnected && communicationService.IsConnected;
		}

		private void OnCalculateCalibration()
		{
			CalibrationData.GetCalibrationData(out double[] robotTcpX,
											   out double[] robotTcpY,
											   out double[] robotPvrX,
											   out double[] robotPvrY,
											   out double[] visionErrorX,
											   out double[] visionErrorY);

			// The result arrives through a callback, so the update is marshalled back with
			// BeginInvoke before it touches CalibrationData.
			Action<RobotCalibrationUpdatedArguments> method = (RobotCalibrationUpdatedArguments args) =>
			{
				BeginInvoke(() => OnUpdateRobotCalibration(args));
			};

			communicationService.VisionToRobotCalibration(Settings.Camera, robotTcpX, robotTcpY, robotPvrX, robotPvrY, visionErrorX, visionErrorY, method);
			robotCommService.RecordCalibrationType(Settings.Camera.CameraNumber, Settings.RobotNumber, Settings.CalibrationType, Settings.RobotLinkNumber);
		}

		private bool CanRecordRobotPosition()
		{
			return robotCommService.IsConnected;
		}


		private void OnRecordRobotPosition()
		{
			Action<GplLocation, GplTransform> method = (loc, tool) =>
			{
				BeginInvoke(() => RobotPositionRecorded(loc));
			};
			robotCommService.GetRobotLocation(Settings.RobotNumber, method);
		}

		/// <summary>
		/// Update the settings for the last recorded robot position.
		/// </summary>
		private void RobotPositionRecorded(GplLocation location)
		{
			Settings.CurrentTaughtRobotPosition = location;
		}

		private void RobotPicturePositionRecorded(GplLocation location)
		{
			Settings.PicturePosition = location;
		}

		private void OnTeachPicturePosition()
		{
			Action<GplLocation, GplTransform> method = (loc, tool) =>
			{
				BeginInvoke(() => RobotPicturePositionRecorded(loc));
			};
			robotCommService.RecordPicturePosition(Settings.Camera.CameraNumber, Settings.RobotNumber, method);
		}

		private void OnFreeJoints()
		{
			robotCommService.FreeJoints(Settings.JointMaskToFree);
		}

		private void OnLockJoints()
		{
			robotCommService.LockJoints();
		}

		private void OnDisableRobot()
		{
			robotCommService.SetPower(false);
		}

		private void OnEnableRobot()
		{
			robotCommService.SetPower(true);
		}

		private bool CanLoadVisionProject()
		{
			// Enabled only when the selected project differs from the active one, so reloading the
			// already active project is never offered.
			return communicationService.ActiveProjectName != Settings.VisionProject;
		}

		private void OnLoadVisionProject()
		{
			// Save the currently loaded project if any is loaded and is modified
			if (!String.IsNullOrEmpty(communicationService.ActiveProjectName) &&
				communicationService.IsActiveProjectModified)
			{
				communicationService.SaveProject();
			}

			// Load the project
			communicationService.LoadProject(Settings.VisionProject);
		}

		/// <summary>
		/// Disconnect from the service
		/// </summary>
		private void Disconnect()
		{
			robotCommService.Disconnect();
		}
		#endregion

		#region Communication Events

		private void RobotCommService_ErrorDetected(Exception ex)
		{
			OnErrorDetected(ex);
		}

		private void RobotCommService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			// If the connection has changed, read the location
			if (args.PropertyName == nameof(IRobotVisionCalibrationService.IsConnected))
			{
				// OnRobotControllerConnected runs on the event's thread, while the command refresh
				// is queued with BeginInvoke because it raises UI notifications.
				if (IsControllerConnected)
				{
					OnRobotControllerConnected();
				}
				BeginInvoke(() => OnUpdateCommands());
			}

			if (args.PropertyName == nameof(IRobotVisionCalibrationService.IsRunning))
			{
				BeginInvoke(() => OnUpdateCommands());
			}
		}

		private void Settings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Tools are rebuilt only when the selected project is the one actually loaded in the
			// engine; otherwise the process belongs to a project whose tools are not available.
			if (e.PropertyName == nameof(RobotToCameraCalibrationSettings.VisionProcess) &&
				communicationService.ActiveProjectName == Settings.VisionProject)
			{
				InitializeVisionTools();
			}
		}

		private void CommunicationService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A project change in the engine rebuilds the project, process and tool lists on the
			// UI thread.
			if (e.PropertyName == nameof(communicationService.ActiveProjectName))
			{
				BeginInvoke(() => InitializeVisionProcesses());
			}
		}
		#endregion

		#region Controller Events

		private void OnPictureLocationRead(GplLocation location, GplTransform tool)
		{
			BeginInvoke(() =>
			{
				Settings.PicturePosition = location;
				MovePicturePositionCommand?.RaiseCanExecuteChanged();
			});
		}
		#endregion
	}
}
