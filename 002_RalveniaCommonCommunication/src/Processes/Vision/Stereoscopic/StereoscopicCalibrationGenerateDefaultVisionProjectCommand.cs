/*
 * Builds a fresh vision project named @Calibration on the vision engine for the configured camera,
 * then points the calibration settings at its processes and tools. OnExecute saves and clears the
 * active project and removes any older @Calibration. It creates acquisition, fiducial and
 * sharpness tools and pairs the acquisition tool with each of the other two in a process, then
 * saves the result. The new process and tool objects are then found on the client service by name
 * and written into the shared settings object. IsConfiguring stays true for the whole sequence and
 * goes back to false afterwards, even on failure.
 */
using System.Linq;

using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.Stereoscopic
{
    public class StereoscopicCalibrationGenerateDefaultVisionProjectCommand : BackgroundCommandBase
    {
        #region Constants

        /// <summary>
        /// Public because the restore command deletes the project under this same name.
        /// </summary>
        public const string DefaultProjectName = "@Calibration";

        /// <summary>
        /// These names are used both to create the objects and to find them again in
        /// UpdateSettingsWithToolLinks, so the two uses must stay the same.
        /// </summary>
        private const string DefaultAcquisitionToolName = "acquire";
        private const string DefaultFiducialToolName = "fiducial";
        private const string DefaultSharpnessToolName = "sharpness";
        private const string DefaultFiducialProcessName = "location_process";
        private const string DefaultSharpnessProcessName = "sharpness_process";

        #endregion

        #region Private Members

        private readonly StereoscopicCalibrationSettings settings;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly VisionProjectClientHelper visionProjectClientHelper;
        private bool isConfiguring;

        #endregion

        #region Properties

        private int CameraNumber => this.settings.Camera.CameraNumber;

        public bool IsConfiguring
        {
            get
            {
                return this.isConfiguring;
            }

            set
            {
                // PropertyChanged fires only on a real change, so setting the same value twice
                // raises one event.
                if (this.isConfiguring != value)
                {
                    this.isConfiguring = value;
                    OnPropertyChanged(nameof(IsConfiguring));
                }
            }
        }

        #endregion

        #region Constructors        

        public StereoscopicCalibrationGenerateDefaultVisionProjectCommand(
            ILogService logService,
            IVisionEngineClientService communicationService,
            StereoscopicCalibrationSettings settings)
            : base(logService)
        {
            this.settings = settings;
            this.visionEngineClientService = communicationService;
            this.visionProjectClientHelper = new VisionProjectClientHelper(communicationService);
        }

        protected override bool OnCanExecute()
        {
            return this.visionEngineClientService.IsConnected;
        }

        protected override void OnExecute()
        {
            this.IsConfiguring = true;

            try
            {
                this.visionProjectClientHelper.SaveAndClearActiveProject();
                // Any earlier @Calibration project is removed before the new one is saved under
                // that name.
                this.visionProjectClientHelper.DeleteProject(DefaultProjectName);
                this.visionProjectClientHelper.CreateAcquisitionTool(this.CameraNumber, DefaultAcquisitionToolName);
                this.visionProjectClientHelper.CreateFiducialLocatorTool(this.CameraNumber, DefaultFiducialToolName);
                this.visionProjectClientHelper.CreateSharpnessTool(this.CameraNumber, DefaultSharpnessToolName);
                // Each process names the shared acquisition tool plus one other tool, so all three
                // tools are created first.
                this.visionProjectClientHelper.CreateProcess(DefaultFiducialProcessName, DefaultAcquisitionToolName, DefaultFiducialToolName);
                this.visionProjectClientHelper.CreateProcess(DefaultSharpnessProcessName, DefaultAcquisitionToolName, DefaultSharpnessToolName);
                this.visionProjectClientHelper.SaveProject(DefaultProjectName);
                // Runs after saving, so the lookups see the objects created above.
                this.UpdateSettingsWithToolLinks();
            }
            finally
            {
                // Reset in finally so a failing step does not leave the flag stuck at true.
                this.IsConfiguring = false;
            }
        }

        #endregion

        #region Private methods

        private void UpdateSettingsWithToolLinks()
        {
            // FirstOrDefault gives null for a name that is not found, which clears that setting
            // instead of throwing.
            this.settings.VisionProcess = this.visionEngineClientService.VisionProcesses.FirstOrDefault(p => p.ProcessName == DefaultFiducialProcessName);
            this.settings.VisionTool = this.visionEngineClientService.VisionToolInstances.FirstOrDefault(ti => ti.InstanceName == DefaultFiducialToolName);
            this.settings.SharpnessProcess = this.visionEngineClientService.VisionProcesses.FirstOrDefault(p => p.ProcessName == DefaultSharpnessProcessName);
            this.settings.SharpnessTool = this.visionEngineClientService.VisionToolInstances.FirstOrDefault(ti => ti.InstanceName == DefaultSharpnessToolName);
        }

        #endregion
    }
}
