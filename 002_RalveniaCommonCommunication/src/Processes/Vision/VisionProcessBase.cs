using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    /// <summary>
    /// Represents the base class for vision based processes.
    /// </summary>
    /// <typeparam name="T">The type of the process settings.</typeparam>
    public abstract class VisionProcessBase<T> : Process<T>
        where T : VisionSettings
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        /// <summary>
        /// Initializes a new instance of the <see cref="VisionProcessBase{T}"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The logging service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="robotCommService">The robot communication service.</param>
        public VisionProcessBase(
            ILanguageService languageService,
            ILogService logService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;

            this.AvailableVisionTools = new ExtendedObservableCollection<VisionToolInstance>();
            this.AvailableVisionProcesses = new ExtendedObservableCollection<VisionProcess>();
            this.AvailableVisionProjects = new ExtendedObservableCollection<string>();
        }

        /// <summary>
        /// Gets a value indicating whether the robot controller is connected.
        /// </summary>
        public bool IsControllerConnected => this.robotCommService.IsConnected;

        /// <summary>
        /// Gets a value indicating whether the robot communication service is currently running.
        /// </summary>
        public bool IsRobotCommServiceRunning => this.robotCommService.IsRunning;

        /// <summary>
        /// Gets a value indicating whether the IP address of the robot controller is fixed.
        /// This value us <c>true</c> when the system is configured to connect to a predefined robot.
        /// If activated then no other robot can be connected from this service.
        /// </summary>
        public bool IsIPAddressFixed { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the IP address of the robot controller can be edited.
        /// </summary>
        public bool CanEditControllerAddress => !this.IsControllerConnected
            && !this.IsRobotCommServiceRunning
            && !this.IsIPAddressFixed;

        /// <summary>
        /// Gets or sets the active system speed of the robot between 0 and 10.
        /// </summary>
        public int SystemSpeed
        {
            get => this.robotCommService.SystemSpeed;
            set
            {
                this.robotCommService.SetSystemSpeed(value);

                this.OnPropertyChanged(nameof(this.SystemSpeed));
            }
        }

        /// <summary>
        /// Gets the collection of available vision tools.
        /// </summary>
        public ExtendedObservableCollection<VisionToolInstance> AvailableVisionTools { get; private set; }

        /// <summary>
        /// Gets the collection of available vision processes.
        /// </summary>
        public ExtendedObservableCollection<VisionProcess> AvailableVisionProcesses { get; private set; }

        /// <summary>
        /// Gets the collection of available vision projects.
        /// </summary>
        public ExtendedObservableCollection<string> AvailableVisionProjects { get; private set; }

        /// <summary>
        /// Gets the command to conect to the active robot controller.
        /// </summary>
        public DelegateCommand ConnectRobotControllerCommand { get; private set; }

        /// <summary>
        /// Gets the command to move the robot into the vision picture position.
        /// </summary>
        public DelegateCommand MovePicturePositionCommand { get; private set; }

        /// <summary>
        /// Gets the command to teach the vision picture position of the current calibration device on the robot.
        /// </summary>
        public DelegateCommand TeachPicturePositionCommand { get; private set; }

        /// <summary>
        /// Gets the command to take a picture by applying the current vision project.
        /// </summary>
        public DelegateCommand TakePictureCommand { get; private set; }

        /// <summary>
        /// Get the command to free the joints of the current robot controller.
        /// </summary>
        public DelegateCommand FreeJointsCommand { get; private set; }

        /// <summary>
        /// Get the command to lock the joints of the current robot controller.
        /// </summary>
        public DelegateCommand LockJointsCommand { get; private set; }

        /// <summary>
        /// Gets the command to enable the current robot controller.
        /// </summary>
        public DelegateCommand EnableRobotCommand { get; private set; }

        /// <summary>
        /// Get the command to disable the current robot controller.
        /// </summary>
        public DelegateCommand DisableRobotCommand { get; private set; }

        /// <summary>
        /// Gets the command to load the current vision project into the tool.
        /// </summary>
        public DelegateCommand LoadVisionProjectCommand { get; private set; }

        /// <summary>
        /// Gets the command to automatically set the acquisition settings.
        /// </summary>
        public AutoSetSettingsCommand AutoSetAcquisitionSettingsCommand { get; private set; }

        /// <summary>
        /// Gets the command to cancel the automatic setting of the acquisition settings.
        /// </summary>
        public DelegateCommand CancelAutoSetAcquisitionSettingsCommand { get; private set; }

        /// <inheritdoc/>
        protected override void OnInitialize()
        {
            // When the helper is active, its connection address overrides the stored controller
            // address and stays fixed, so CanEditControllerAddress becomes false.
            if (this.robotCommService.Helper.IsActive)
            {
                this.Settings.ControllerAddress = this.robotCommService.Helper.Handle.IPAddress;
            }

            this.IsIPAddressFixed = this.robotCommService.Helper.IsActive;

            // The settings are filled from the engine state before any change events are
            // subscribed.
            this.InitializeVisionProcesses();

            this.robotCommService.ErrorDetected += this.RobotCommService_ErrorDetected;
            this.robotCommService.PropertyChanged += this.RobotCommService_PropertyChanged;

            this.communicationService.PropertyChanged += this.CommunicationService_PropertyChanged;

            base.OnInitialize();
        }

        /// <summary>
        /// Gets the available vision tools for the currently selected vision process.
        /// </summary>
        /// <param name="process">The vision process.</param>
        /// <returns>The collection of all visible vision tools.</returns>
        protected virtual VisionToolInstance[] GetAvailableVisionTools(VisionProcess process)
        {
            // Only linkable tools are offered, and when a camera is set, only those of that camera
            // number.
            return this.Settings.Camera == null
                ? process.VisionTools.Where(vt => VisionToolUtils.IsToolLinkable(vt.VisionTool))
                                             .Select(vt => vt.VisionTool)
                                             .ToArray()
                : process.VisionTools.Where(vt => VisionToolUtils.IsToolLinkable(vt.VisionTool) && vt.VisionTool.CameraNumber == this.Settings.Camera.CameraNumber)
                                            .Select(vt => vt.VisionTool)
                                            .ToArray();
        }

        /// <inheritdoc/>
        protected override void InitializeCommands()
        {
            this.ConnectRobotControllerCommand = new DelegateCommand(this.OnConnectRobotController, this.CanConnectRobotController);
            // Every command sends its failures to the same OnErrorDetected handler.
            this.ConnectRobotControllerCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.MovePicturePositionCommand = new DelegateCommand(this.OnMovePicturePosition, this.CanOnMovePicturePosition);
            this.MovePicturePositionCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.TeachPicturePositionCommand = new DelegateCommand(this.OnTeachPicturePosition, () => this.IsControllerConnected);
            this.TeachPicturePositionCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.TakePictureCommand = new DelegateCommand(this.OnTakePicture, this.CanTakePicture);
            this.TakePictureCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.FreeJointsCommand = new DelegateCommand(this.OnFreeJoints, () => this.IsControllerConnected);
            this.FreeJointsCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.LockJointsCommand = new DelegateCommand(this.OnLockJoints, () => this.IsControllerConnected);
            this.LockJointsCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.EnableRobotCommand = new DelegateCommand(this.OnEnableRobot, () => this.IsControllerConnected);
            this.EnableRobotCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.DisableRobotCommand = new DelegateCommand(this.OnDisableRobot, () => this.IsControllerConnected);
            this.DisableRobotCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            this.LoadVisionProjectCommand = new DelegateCommand(this.OnLoadVisionProject, this.CanLoadVisionProject);
            this.LoadVisionProjectCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            // This command takes the Settings instance, so Settings must already exist when
            // commands are initialized.
            this.AutoSetAcquisitionSettingsCommand = new AutoSetSettingsCommand(this.logService, this.languageService, this.communicationService, this.Settings);
            this.AutoSetAcquisitionSettingsCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };
            this.AutoSetAcquisitionSettingsCommand.PropertyChanged += this.AutoSetAcquisitionSettingsCommand_PropertyChanged;

            this.CancelAutoSetAcquisitionSettingsCommand = new DelegateCommand(this.OnCancelAutoSetAcquisitionSettings, this.CanCancelAutoSetAcquisitionSettings);
            this.CancelAutoSetAcquisitionSettingsCommand.ErrorDetected += (object sender, Exception ex) => { this.OnErrorDetected(ex); };

            base.InitializeCommands();
        }

        /// <inheritdoc/>
        protected override void SettingChanged(string propertyName)
        {
            if (propertyName == nameof(this.Settings.VisionProcess))
            {
                // Tools are reloaded only when the selected project is the one loaded in the
                // engine, because other projects' tools are not available.
                if (this.communicationService.ActiveProjectName == this.Settings.VisionProject)
                {
                    this.InitializeVisionTools();
                }
            }

            // These settings feed the connect and load-project conditions, so command states must
            // be refreshed when they change.
            if (propertyName == nameof(this.Settings.ControllerAddress) || propertyName == nameof(this.Settings.VisionProject))
            {
                this.UpdateCommandStates();
            }

            base.SettingChanged(propertyName);
        }

        private void RobotCommService_ErrorDetected(Exception ex)
        {
            // Service events may arrive on another thread, so the work is marshalled through
            // BeginInvoke.
            this.BeginInvoke(() => this.OnErrorDetected(ex));
        }

        private void RobotCommService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IRobotVisionCalibrationService.IsConnected))
            {
                if (this.IsControllerConnected && this.Settings.Camera != null)
                {
                    // A picture position that equals the identity counts as not yet set, so it is
                    // read from the robot. Otherwise the stored position is written to the robot.
                    if (GplTransform.DistanceBetween(this.Settings.PicturePosition, GplTransform.Identity) == 0.0)
                    {
                        void setPicturePosition(GplLocation location, GplTransform tool)
                        {
                            this.Settings.PicturePosition = location;
                            // The position with the tool applied is stored next to the plain
                            // location, as in OnTeachPicturePosition.
                            this.Settings.PicturePositionWithTool = location * tool;
                        }

                        // The callback writes Settings directly and is not marshalled with
                        // BeginInvoke, unlike the teach path. It also needs Settings.Camera to be
                        // set.
                        this.robotCommService.GetPicturePosition(this.Settings.Camera.CameraNumber, this.Settings.RobotNumber, setPicturePosition);
                    }
                    else
                    {
                        this.robotCommService.SetPicturePosition(this.Settings.Camera.CameraNumber, this.Settings.RobotNumber, this.Settings.PicturePosition);
                    }
                }

                // Refresh for both connect and disconnect, because CanEditControllerAddress and
                // the command states depend on the connection.
                this.BeginInvoke(() => this.UpdateCommandStates());
            }

            if (e.PropertyName == nameof(IRobotVisionCalibrationService.IsRunning))
            {
                this.BeginInvoke(() => this.UpdateCommandStates());
            }
        }

        private void CommunicationService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IVisionEngineClientService.ActiveProjectName))
            {
                // A different active project changes the available projects, processes and tools,
                // so they are all rebuilt.
                this.BeginInvoke(() => this.InitializeVisionProcesses());
            }

            if (e.PropertyName == nameof(IVisionEngineClientService.IsRunning))
            {
                this.BeginInvoke(() => this.UpdateCommandStates());
            }
        }

        private void AutoSetAcquisitionSettingsCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AutoSetSettingsCommand.IsRunning))
            {
                this.BeginInvoke(() => this.UpdateCommandStates());
            }
        }

        #region Vision Project Handling

        /// <summary>
        /// Initializes the available vision projects.
        /// </summary>
        protected void InitializeVisionProcesses()
        {
            // The lists are rebuilt from scratch, which clears selections that depended on them.
            this.AvailableVisionProjects.Clear();
            this.AvailableVisionProcesses.Clear();

            var availableProcesses = this.communicationService.VisionProcesses.Where(p => this.IsVisionProcessAvailable(p)).ToArray();
            this.AvailableVisionProjects.AddRange(this.communicationService.AvailableProjects);
            this.AvailableVisionProcesses.AddRange(availableProcesses);

            // Monitoring is paused so that setting project and process here does not trigger
            // SettingChanged, which would reload tools a second time.
            this.ChangeSettingsMonitoring(enable: false);

            // The selected project follows the engine's active project, and the first matching
            // process is picked, or null when there is none.
            this.Settings.VisionProject = this.communicationService.ActiveProjectName;
            this.Settings.VisionProcess = this.AvailableVisionProcesses.FirstOrDefault();

            this.ChangeSettingsMonitoring(enable: true);

            // Called outside the monitoring pause because SettingChanged would not run for the
            // process set above.
            this.InitializeVisionTools();
        }

        /// <summary>
        /// Evaluates a value indicating whether the specified vision process is available depending on the current settings.
        /// </summary>
        /// <param name="process">The rocess to evaluate.</param>
        /// <returns>Returns <c>true</c> if the specified process is available; otherwise <c>false</c>.</returns>
        protected virtual bool IsVisionProcessAvailable(VisionProcess process)
        {
            // Without a camera every process is shown; with one, only processes that use that
            // camera number.
            return this.Settings.Camera == null
                ? true
                : process.VisionTools.Any(vt => vt.VisionTool.CameraNumber == this.Settings.Camera.CameraNumber);
        }

        /// <summary>
        /// Initializes the vision tools for the current vision process and project.
        /// </summary>
        protected virtual void InitializeVisionTools()
        {
            this.AvailableVisionTools.Clear();
            var process = this.Settings.VisionProcess;
            if (process == null)
            {
                // With no process, the tool list stays empty and Settings.VisionTool keeps its
                // previous value.
                return;
            }

            var visionTools = this.GetAvailableVisionTools(process);
            this.AvailableVisionTools.AddRange(visionTools);
            this.Settings.VisionTool = this.AvailableVisionTools.FirstOrDefault();
        }

        #endregion

        #region Robot Controller Handling

        /// <summary>
        /// Callback to handle the robot controller connection process.
        /// </summary>
        protected virtual void OnConnecting()
        {
        }

        #endregion

        /// <inheritdoc/>
        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();

            this.ConnectRobotControllerCommand.RaiseCanExecuteChanged();
            this.MovePicturePositionCommand.RaiseCanExecuteChanged();
            this.TeachPicturePositionCommand.RaiseCanExecuteChanged();
            this.TakePictureCommand.RaiseCanExecuteChanged();
            this.FreeJointsCommand.RaiseCanExecuteChanged();
            this.LockJointsCommand.RaiseCanExecuteChanged();
            this.EnableRobotCommand.RaiseCanExecuteChanged();
            this.DisableRobotCommand.RaiseCanExecuteChanged();
            this.LoadVisionProjectCommand.RaiseCanExecuteChanged();
            this.AutoSetAcquisitionSettingsCommand.RaiseCanExecuteChanged();
            this.CancelAutoSetAcquisitionSettingsCommand.RaiseCanExecuteChanged();

            this.OnPropertyChanged(nameof(this.IsControllerConnected));
            this.OnPropertyChanged(nameof(this.IsRobotCommServiceRunning));
            this.OnPropertyChanged(nameof(this.CanEditControllerAddress));
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            // A running auto-set is cancelled before the handlers are removed and the robot is
            // disconnected.
            if (this.AutoSetAcquisitionSettingsCommand.IsRunning)
            {
                this.CancelAutoSetAcquisitionSettingsCommand.Execute();
            }

            this.robotCommService.ErrorDetected -= this.RobotCommService_ErrorDetected;
            this.robotCommService.PropertyChanged -= this.RobotCommService_PropertyChanged;

            this.communicationService.PropertyChanged -= this.CommunicationService_PropertyChanged;

            // Disposing the process always disconnects the robot controller.
            this.robotCommService.Disconnect();

            base.Dispose(disposing);
        }

        #region Commands

        private bool CanConnectRobotController()
        {
            // Connecting needs an idle, disconnected service and an address that is not empty.
            return !this.IsControllerConnected
                && !this.IsRobotCommServiceRunning
                && !string.IsNullOrEmpty(this.Settings.ControllerAddress);
        }

        private void OnConnectRobotController()
        {
            this.robotCommService.Connect(this.Settings.ControllerAddress, this.OnConnecting);
        }

        private bool CanOnMovePicturePosition()
        {
            // The cast makes the null check apply to the transform value.
            return this.IsControllerConnected && ((GplTransform)this.Settings.PicturePosition) != null;
        }

        private void OnMovePicturePosition()
        {
            // The move targets the camera number only, not the robot number.
            this.robotCommService.MovePicturePosition(this.Settings.Camera.CameraNumber);
        }

        private void OnTeachPicturePosition()
        {
            void TeachPicturePosition(GplLocation loc, GplTransform tool)
            {
                // The robot callback may run off the UI thread, so the settings update is
                // marshalled with BeginInvoke.
                this.BeginInvoke(() => this.OnTeachPicturePosition(loc, tool));
            }

            this.robotCommService.RecordPicturePosition(this.Settings.Camera.CameraNumber, this.Settings.RobotNumber, TeachPicturePosition);
        }

        private void OnTeachPicturePosition(GplLocation loc, GplTransform tool)
        {
            this.Settings.PicturePosition = loc;
            this.Settings.PicturePositionWithTool = loc * tool;
        }

        private bool CanTakePicture()
        {
            // A selected tool is required even though only the process name is sent to the engine.
            return this.communicationService.IsConnected
                && this.Settings.VisionTool != null
                && this.Settings.VisionProcess != null;
        }

        private void OnTakePicture()
        {
            var process = this.Settings.VisionProcess;
            if (process == null)
            {
                return;
            }

            this.communicationService.RunVisionProcess(process.ProcessName);
        }

        private void OnFreeJoints()
        {
            this.robotCommService.FreeJoints(this.Settings.JointMaskToFree);
        }

        private void OnLockJoints()
        {
            this.robotCommService.LockJoints();
        }

        private void OnDisableRobot()
        {
            this.robotCommService.SetPower(false);
        }

        private void OnEnableRobot()
        {
            this.robotCommService.SetPower(true);
        }

        private bool CanLoadVisionProject()
        {
            // Loading is offered only when the selection differs from the engine's active project.
            return this.communicationService.ActiveProjectName != this.Settings.VisionProject;
        }

        private void OnLoadVisionProject()
        {
            // Changes to the current project are saved before another project is loaded; this does
            // not ask the user.
            if (!string.IsNullOrEmpty(this.communicationService.ActiveProjectName)
                    && (this.communicationService.IsActiveProjectModified))
            {
                this.communicationService.SaveProject();
            }

            this.communicationService.LoadProject(this.Settings.VisionProject);
        }

        private bool CanCancelAutoSetAcquisitionSettings()
        {
            // Cancelling is enabled by the engine's running state, not by the auto-set command's
            // own IsRunning.
            return this.communicationService.IsRunning;
        }

        private void OnCancelAutoSetAcquisitionSettings()
        {
            this.communicationService.CancelAutoSettings();
        }

        #endregion
    }
}
