/*
 * Runs an automatic target locate for offset teaching. It copies the robot, camera, fiducial and
 * gripper values from the shared TeachOffsetSettings into the robot service, then starts the
 * locate with a callback that captures the found position. It blocks until the service stops
 * running and writes any captured position back into the settings' VisionTargetPosition.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Vision.RobotComm;

namespace Ralvenia.Common.Communication.Processes.Vision.TeachOffset
{
    public class OffsetTeachLocateAutoCommand : LocateTargetCommandBase
    {
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        /// <summary>
        /// This is the same settings instance the owning TeachOffsetProcess holds, so the located
        /// position written back here is visible to that process.
        /// </summary>
        private readonly TeachOffsetSettings settings;

        public OffsetTeachLocateAutoCommand(ILogService logService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, TeachOffsetSettings settings)
            : base(logService, communicationService, robotCommService)
        {
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.settings = settings;
        }

        protected override void DoLocation()
        {
            // Stays null unless the service calls the callback, so a locate that reports nothing
            // leaves VisionTargetPosition unchanged.
            GplLocation updatedLocation = null;

            void setUpdatedLocation(GplLocation location)
            {
                updatedLocation = location;
            }

            // Every locate setting is pushed before LocateTarget is started. Booleans are sent as
            // 1 or 0, and FiducialMode is sent as its integer value.
            this.robotCommService.SetLocateTargetSetting("RobotNumber", this.settings.RobotNumber);
            this.robotCommService.SetLocateTargetSetting("CameraNumber", this.settings.Camera.CameraNumber);
            this.robotCommService.SetLocateTargetSetting("IsStereoCal", this.settings.UseStereoCalibration ? 1 : 0);
            this.robotCommService.SetLocateTargetSetting("ProcessName", this.settings.VisionProcess.ProcessName);
            this.robotCommService.SetLocateTargetSetting("ToolName", this.settings.VisionTool.InstanceName);
            this.robotCommService.SetLocateTargetSetting("FiducialMode", (int)this.settings.FiducialMode);
            this.robotCommService.SetLocateTargetSetting("Aruco1Num", this.settings.Aruco1Number);
            this.robotCommService.SetLocateTargetSetting("Aruco2Num", this.settings.Aruco2Number);
            this.robotCommService.SetLocateTargetSetting("DistanceBetweenArucos", this.settings.DistanceBetweenArucos);
            this.robotCommService.SetLocateTargetSetting("CalculateOptimalDistanceToTarget", this.settings.CalculateOptimalDistanceToTarget ? 1 : 0);
            this.robotCommService.SetLocateTargetSetting("OptimalDistanceToTarget", this.settings.OptimalDistanceToTarget);
            this.robotCommService.SetLocateTargetSetting("OptimumWindowScaleFactor", this.settings.OptimumWindowScaleFactor);
            this.robotCommService.SetLocateTargetSetting("UseJ5Gripper", this.settings.UseJ5Gripper ? 1 : 0);
            this.robotCommService.SetLocateTargetSetting("J5OpenPosition", this.settings.J5OpenPosition);
            this.robotCommService.SetLocateTargetSetting("FixedZHeight", this.settings.FixedZHeight);
            this.robotCommService.SetLocateTargetSetting("WristAxisIdx", this.settings.WristAxis);

            // The result arrives only through the callback, so completion is found by polling
            // IsRunning rather than from this call's return.
            this.robotCommService.LocateTarget(this.settings.RobotNumber, setUpdatedLocation);

            // Blocks the calling thread and checks every 100 ms. There is no timeout, so the loop
            // ends only when IsRunning becomes false.
            while (this.robotCommService.IsRunning)
            {
                System.Threading.Thread.Sleep(100);
            }

            // Update the position if it was calculated
            if (updatedLocation != null)
            {
                this.settings.VisionTargetPosition = updatedLocation;
            }
        }
    }
}
