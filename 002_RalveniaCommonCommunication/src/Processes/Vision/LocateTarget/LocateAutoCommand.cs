/*
 * Makes the robot controller locate a vision target automatically with the current
 * LocateTargetSettings. DoLocation sends each setting by name to the robot service and then starts
 * the locate. It blocks the calling thread, polling until the robot service stops running. It then
 * writes any location delivered through the callback back into the settings, which the owning
 * process treats as completion.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Threading;

namespace Ralvenia.Common.Communication.Processes.Vision.LocateTarget
{
    public class LocateAutoCommand : LocateTargetCommandBase
    {
        #region Private Fields

        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly LocateTargetSettings settings;

        #endregion

        #region Constructor

        public LocateAutoCommand(ILogService logService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService,
            LocateTargetSettings settings)
            : base(logService, communicationService, robotCommService)
        {
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.settings = settings;
        }

        #endregion

        #region CommandBase Implementation

        /// <summary>
        /// Both connections are required, and a second run cannot start while one is active.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return (communicationService.IsConnected && robotCommService.IsConnected && !IsRunning);
        }

        /// <summary>
        /// Every setting is sent before LocateTarget, so the robot side reads values from this run
        /// and not values left from a previous one. Booleans are sent as 1/0 and enums as their
        /// integer values.
        /// </summary>
        protected override void DoLocation()
        {
            // Filled by the robot service's callback, while the loop below waits on the calling
            // thread.
            GplLocation x = null;
            Action<GplLocation> locationAction = (l) => { x = l; };

            this.robotCommService.SetLocateTargetSetting<int>("RobotNumber", this.settings.RobotNumber);
            this.robotCommService.SetLocateTargetSetting<int>("CameraNumber", this.settings.Camera.CameraNumber);
            this.robotCommService.SetLocateTargetSetting<int>("IsStereoCal", this.settings.UseStereoCalibration ? 1 : 0);
            this.robotCommService.SetLocateTargetSetting<string>("ProcessName", this.settings.VisionProcess.ProcessName);
            this.robotCommService.SetLocateTargetSetting<string>("ToolName", this.settings.VisionTool.InstanceName);
            this.robotCommService.SetLocateTargetSetting<int>("FiducialMode", (int)this.settings.FiducialMode);
            this.robotCommService.SetLocateTargetSetting<int>("Aruco1Num", settings.Aruco1Number);
            this.robotCommService.SetLocateTargetSetting<int>("Aruco2Num", settings.Aruco2Number);
            this.robotCommService.SetLocateTargetSetting<double>("DistanceBetweenArucos", settings.DistanceBetweenArucos);
            robotCommService.SetLocateTargetSetting<int>("CalculateOptimalDistanceToTarget", settings.CalculateOptimalDistanceToTarget ? 1 : 0);
            robotCommService.SetLocateTargetSetting<double>("OptimalDistanceToTarget", settings.OptimalDistanceToTarget);
            robotCommService.SetLocateTargetSetting<double>("OptimumWindowScaleFactor", settings.OptimumWindowScaleFactor);

            // Always sent as 0 for this command, whatever any gripper setting says elsewhere.
            this.robotCommService.SetLocateTargetSetting<int>("UseJ5Gripper", 0);

            this.robotCommService.SetLocateTargetSetting<double>("FixedZHeight", this.settings.FixedZHeight);
            this.robotCommService.SetLocateTargetSetting<int>("WristAxisIdx", this.settings.WristAxis);
            this.robotCommService.SetLocateTargetSetting<int>("DualStereoOrientation", (int)this.settings.DualStereoOrientation);

            this.robotCommService.LocateTarget(this.settings.RobotNumber, locationAction);

            // Checks every 100 ms; if the robot service never leaves its running state, this call
            // never returns.
            while (this.robotCommService.IsRunning)
            {
                Thread.Sleep(100);
            }

            // If no location was delivered, for example after a failed locate, the previous
            // VisionTargetPosition stays and the change that marks the process complete does not
            // happen.
            if (x != null)
            {
                this.settings.VisionTargetPosition = x;
            }
        }

        #endregion
    }
}
