/*
 * Finds the vision target through the robot controller as a command. OnExecute sends each locate
 * setting by name, starts LocateTarget, and checks IsRunning every 100 ms until the service stops.
 * The callback keeps the location the controller returns. Only a non-null result replaces
 * VisionTargetPosition in the shared settings object, which the teach steps and view model also
 * read. OnCanExecute requires both the vision engine and the robot to be connected, with no run in
 * progress.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Threading;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach
{
    /// <summary>
    /// IsRunning, read in OnCanExecute, comes from BackgroundCommandBase.
    /// </summary>
    internal class OffsetTeachLocateAutoCommand : BackgroundCommandBase
    {
        #region Member Variables

        // Services
        private readonly ILanguageService languageService;
        /// <summary>
        /// Used only to check the vision engine connection in OnCanExecute.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;

        // Settings
        private readonly OffsetTeachCalibrationSettings settings;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OffsetTeachLocateAutoCommand(ILogService logService,
                                            ILanguageService languageService,
                                            IVisionEngineClientService communicationService,
                                            IRobotVisionCalibrationService robotCommService,
                                            OffsetTeachCalibrationSettings settings)
            : base(logService)
        {
            // Initialize member variables
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.settings = settings;
        }

        #endregion

        #region Overriden Methods

        /// <summary>
        /// Overridden to indicate that this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Returns false while a run is in progress, so the command cannot start again until it
            // ends.
            return this.communicationService.IsConnected && this.robotCommService.IsConnected && !IsRunning;
        }

        /// <summary>
        /// Overridden to perform the auto locate and teach function.
        /// </summary>
        protected override void OnExecute()
        {
            // Send the locate target settings and start the locate process
            GplLocation updatedLocation = null;
            // If the callback is called more than once, each call overwrites the captured location
            // and the last one wins.
            Action<GplLocation> locateAction = (l) =>
            {
                updatedLocation = l;
            };
            // The robot number is sent as a setting and is also passed to LocateTarget below.
            this.robotCommService.SetLocateTargetSetting("RobotNumber", this.settings.RobotNumber);
            this.robotCommService.SetLocateTargetSetting("CameraNumber", this.settings.Camera.CameraNumber);
            // Booleans are sent as 1 or 0, and the fiducial mode enum is sent as its integer
            // value.
            this.robotCommService.SetLocateTargetSetting("IsStereoCal", this.settings.UseStereoCalibration ? 1 : 0);
            this.robotCommService.SetLocateTargetSetting("ProcessName", this.settings.VisionProcess.ProcessName);
            this.robotCommService.SetLocateTargetSetting("ToolName", this.settings.VisionTool.InstanceName);
            this.robotCommService.SetLocateTargetSetting("FiducialMode", (int)this.settings.FiducialMode);
            this.robotCommService.SetLocateTargetSetting("Aruco1Num", this.settings.Aruco1Number);
            this.robotCommService.SetLocateTargetSetting("Aruco2Num", this.settings.Aruco2Number);
            this.robotCommService.SetLocateTargetSetting("DistanceBetweenArucos", this.settings.DistanceBetweenArucos);
            this.robotCommService.SetLocateTargetSetting("OptimalDistanceToTarget", this.settings.OptimalDistanceToTarget);
            this.robotCommService.SetLocateTargetSetting("UseJ5Gripper", this.settings.UseJ5Gripper ? 1 : 0);
            this.robotCommService.SetLocateTargetSetting("J5OpenPosition", this.settings.J5OpenPosition);
            // Every locate setting above is sent before this call starts the locate run.
            this.robotCommService.LocateTarget(this.settings.RobotNumber, locateAction);

            // Wait until the process is complete
            while (robotCommService.IsRunning)
            {
                // Blocks the executing thread in 100 ms steps until the service clears IsRunning.
                // A null result afterwards leaves the previous VisionTargetPosition in place.
                Thread.Sleep(100);
            }

            // Update the locate target if needed.
            if (updatedLocation != null)
                this.settings.VisionTargetPosition = updatedLocation;
        }

        #endregion
    }
}
