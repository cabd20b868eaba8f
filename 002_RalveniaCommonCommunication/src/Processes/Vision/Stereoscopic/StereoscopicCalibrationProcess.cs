/*
 * Drives stereo calibration. It owns the settings object and three commands that share it:
 * automatic calibration, a builder for the default @Calibration vision project, and a restore back
 * to the project that was active at startup. InitializeCommands records the starting project
 * before creating the commands, and the restore command reads that field when it runs. On
 * connecting, it reads the calibration version from the controller's stored file; when tools are
 * initialized, it picks a sharpness process. Setting changes refresh the sharpness tool list, the
 * default twist angle and completion, and events from the auto command are posted to the UI thread
 * with BeginInvoke.
 */
using System;
using System.Linq;
using System.ComponentModel;

using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;

namespace Ralvenia.Common.Communication.Processes.Vision.Stereoscopic
{
    public class StereoscopicCalibrationProcess : VisionProcessBase<StereoscopicCalibrationSettings>
    {
        #region Private Members        

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly IStereoCalibrationVersionService stereoCalibrationVersionService;
        /// <summary>
        /// Maps a camera number and direction to a default stereo rotation angle. It may be null,
        /// and then the angle is never set automatically.
        /// </summary>
        private readonly Func<int, StereoscopicCalibrationCameraDirection, int> defaultStereoTwistResolver;
        /// <summary>
        /// The active project name when InitializeCommands ran; it is handed to the restore command
        /// through a lambda, so the value is read at restore time.
        /// </summary>
        private string startingVisionProject;

        #endregion

        #region Properties

        public StereoscopicCalibrationAutoCommand AutoCalibrateCommand { get; private set; }

        public StereoscopicCalibrationGenerateDefaultVisionProjectCommand GenerateDefaultVisionProjectCommand { get; private set; }

        public StereoscopicCalibrationRestoreDefaultVisionProjectCommand RestoreDefaultVisionProjectCommand { get; private set; }

        /// <summary>
        /// Tools of the chosen sharpness process, rebuilt whenever that process is picked or
        /// changed.
        /// </summary>
        public ExtendedObservableCollection<VisionToolInstance> AvailableSharpnessSelectionVisionTools { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Chains with a null camera and a null resolver, so no default twist angle is computed.
        /// </summary>
        public StereoscopicCalibrationProcess(
            ILanguageService languageService,
            ILogService logService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            IStereoCalibrationVersionService stereoCalibrationVersionService)
            : this(languageService, logService, communicationService, robotCommService, stereoCalibrationVersionService, null, null)
        {
        }

        public StereoscopicCalibrationProcess(
            ILanguageService languageService,
            ILogService logService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            IStereoCalibrationVersionService stereoCalibrationVersionService,
            RemoteCamera camera,
            Func<int, StereoscopicCalibrationCameraDirection, int> defaultStereoTwistResolver)
            : base(languageService, logService, communicationService, robotCommService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.stereoCalibrationVersionService = stereoCalibrationVersionService;
            this.defaultStereoTwistResolver = defaultStereoTwistResolver;

            this.AvailableSharpnessSelectionVisionTools = new ExtendedObservableCollection<VisionToolInstance>();

            // configure the settings
            this.Settings = new StereoscopicCalibrationSettings(languageService, logService);
            this.Settings.Camera = camera;
            // Starts from the newest known version; ReadCurrentStereoscopicVersion may replace it
            // with the version found on the controller.
            this.Settings.SupportedCalibrationVersions = stereoCalibrationVersionService.SupportedVersions;
            this.Settings.CurrentCalibrationVersion = StereoCalibrationVersionService.CurrentCalibrationVersion;
            // Runs after Camera is set, because the resolver needs the camera number.
            this.UpdateDefaultStereoTwistAngle();
        }

        #endregion

        #region Methods

        protected override void InitializeCommands()
        {
            // Read before base.InitializeCommands and before the generate command can switch
            // projects, so the restore command can return to it.
            this.startingVisionProject = this.communicationService.ActiveProjectName;
       
            base.InitializeCommands();

            this.AutoCalibrateCommand = new StereoscopicCalibrationAutoCommand(this.logService, this.languageService, this.communicationService, this.robotCommService, this.stereoCalibrationVersionService, this.Settings);
            this.AutoCalibrateCommand.PropertyChanged += this.AutoCalibrateCommand_PropertyChanged;
            // Errors from each command are passed on through OnErrorDetected.
            this.AutoCalibrateCommand.ErrorDetected += (sender, ex) => this.OnErrorDetected(ex);

            this.GenerateDefaultVisionProjectCommand = new StereoscopicCalibrationGenerateDefaultVisionProjectCommand(this.logService, this.communicationService, this.Settings);
            this.GenerateDefaultVisionProjectCommand.ErrorDetected += ((sender, ex) => this.OnErrorDetected(ex));

            // The lambda defers reading startingVisionProject until the restore command executes.
            this.RestoreDefaultVisionProjectCommand = new StereoscopicCalibrationRestoreDefaultVisionProjectCommand(this.logService, communicationService, () => { return this.startingVisionProject; });
            this.RestoreDefaultVisionProjectCommand.ErrorDetected += ((sender, ex) => this.OnErrorDetected(ex));
        }

        protected override void InitializeVisionTools()
        {
            base.InitializeVisionTools();

            // check the sharpness process configured in settings is available
            if (this.Settings.SharpnessProcess != null && this.AvailableVisionProcesses.Contains(this.Settings.SharpnessProcess) == false)
            {
                // A saved process the engine no longer offers is dropped along with its tool, so
                // the search below can choose again.
                this.Settings.SharpnessProcess = null;
                this.Settings.SharpnessTool = null;
            }

            // Searches only when no process is selected, so a user's choice that is still valid is
            // kept.
            if (this.Settings.SharpnessProcess == null)
            {
                // for convenience, find the first available sharpness tool and make it the default selection
                bool hasSelectedSharpnessTool = false;

                foreach (var availableProcess in this.AvailableVisionProcesses)
                {
                    // The match on SharpnessDetector ignores case, and the first matching process
                    // wins: with process A lacking such a tool and B having one, B is chosen.
                    if (availableProcess.VisionTools.Any(t => string.Compare(t.VisionTool.TypeName, "SharpnessDetector", true) == 0))
                    {
                        var availableSharpnessTools = GetAvailableVisionTools(availableProcess);
                        this.AvailableSharpnessSelectionVisionTools.Clear();
                        this.AvailableSharpnessSelectionVisionTools.AddRange(availableSharpnessTools);

                        this.Settings.SharpnessProcess = availableProcess;
                        hasSelectedSharpnessTool = true;
                        break;
                    }
                }

                // When no process holds a sharpness detector, the list and both settings are
                // emptied.
                if (hasSelectedSharpnessTool == false)
                {
                    this.AvailableSharpnessSelectionVisionTools.Clear();
                    this.Settings.SharpnessProcess = null;
                    this.Settings.SharpnessTool = null;
                }
            }
        }

        private void UpdateDefaultStereoTwistAngle()
        {
            // Does nothing when either the resolver or the camera is missing, leaving
            // StereoRotationAngle as it was.
            if (this.defaultStereoTwistResolver != null && this.Settings.Camera != null)
            {
                this.Settings.StereoRotationAngle = this.defaultStereoTwistResolver(this.Settings.Camera.CameraNumber, this.Settings.CameraDirection);
            }
        }

        /// <summary>
        /// Refills the tool list from the selected process and selects its first SharpnessDetector;
        /// if there is none, the previous SharpnessTool stays selected.
        /// </summary>
        private void UpdateSelectedSharpnessTool()
        {
            var sharpnessProcess = this.Settings.SharpnessProcess;

            if (sharpnessProcess == null)
            {
                return;
            }

            this.AvailableSharpnessSelectionVisionTools.Clear();

            var availableSharpnessTools = GetAvailableVisionTools(sharpnessProcess);
            this.AvailableSharpnessSelectionVisionTools.AddRange(availableSharpnessTools);

            // select the sharpness tool in the process if one exists
            var sharpnessTool = this.AvailableSharpnessSelectionVisionTools
                .FirstOrDefault(t => string.Compare(t.TypeName, "SharpnessDetector", true) == 0);

            if (sharpnessTool != null)
            {
                this.Settings.SharpnessTool = sharpnessTool;
            }
        }

        /// <summary>
        /// Loads the version stored in the camera's calibration file on the controller into the
        /// settings; if that folder is missing, the value set in the constructor stays.
        /// </summary>
        private void ReadCurrentStereoscopicVersion()
        {
            // get the current version number
            string calibrationFolder = StereoCalibrationVersionService.CalibrationDirectory;
            // No separator is added, so CalibrationDirectory must end with one; camera 1 gives a
            // name ending in Stereo1.pvs.
            string filePath = $"{calibrationFolder}Stereo{this.Settings.Camera.CameraNumber}.pvs";

            FileSystemHelper fileSystem = this.robotCommService.Helper.FileSystem;
            string tempFile = FileUtils.GetTempFile(".pvs");

            try
            {
                // check the folder exists, if not then this is a default handling
                if (fileSystem.DoesFolderExist(calibrationFolder) == true)
                {
                    // copy down the file from the controller
                    fileSystem.GetFile(filePath, tempFile);

                    // read the current version of the content
                    int currentVersion;

                    // get the version
                    if (this.stereoCalibrationVersionService.TryGetVersion(tempFile, out currentVersion) == true)
                    {
                        // Set only when the file yields a version; an unreadable file keeps the
                        // earlier value.
                        this.Settings.CurrentCalibrationVersion = currentVersion;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure here is logged and not rethrown, so OnConnecting still goes on to
                // the base call.
                LogException(ex);
            }
            finally
            {
                // The temp copy is deleted on every path.
                FileUtils.DeleteFile(tempFile);
            }
        }

        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();

            // Re-queries the auto command's CanExecute along with the base commands, e.g. when its
            // IsRunning changes.
            this.AutoCalibrateCommand.RaiseCanExecuteChanged();
        }

        protected override void SettingChanged(string propertyName)
        {
            base.SettingChanged(propertyName);

            // Any change named IsCalibrated marks the process complete; the new value itself is
            // not checked.
            if (propertyName == "IsCalibrated")
            {
                IsComplete = true;
            }
            else if (propertyName == "SharpnessProcess")
            {
                this.UpdateSelectedSharpnessTool();
            }
            else if (propertyName == "CameraDirection")
            {
                this.UpdateDefaultStereoTwistAngle();
            }
        }

        protected override void OnConnecting()
        {
            // Runs before base.OnConnecting, so the version in the settings is updated before the
            // base connection work.
            this.ReadCurrentStereoscopicVersion();

            base.OnConnecting();
        }

        #endregion

        #region Event Handlers

        private void AutoCalibrateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // IsRunning changes refresh command states and IsCalibrated changes go through
            // SettingChanged; both are posted with BeginInvoke so the work runs on the UI thread.
            if (e.PropertyName == "IsRunning")
            {
                // ensure changes are made on UI thread
                BeginInvoke(() => UpdateCommandStates());
            }
            else if (e.PropertyName == "IsCalibrated")
            {
                // ensure changes are made on UI thread
                BeginInvoke(() => this.SettingChanged(e.PropertyName));
            }
        }
        #endregion
    }
}
