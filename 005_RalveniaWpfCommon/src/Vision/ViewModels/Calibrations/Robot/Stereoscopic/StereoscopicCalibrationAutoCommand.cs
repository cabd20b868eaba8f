/*
 * Runs the automatic stereoscopic calibration on the robot controller. DoCalibration sends each
 * calibration setting to the robot service by name, starts the stereo calibration, and checks the
 * service's IsRunning flag every 100 ms until the run ends. A callback keeps the last status code
 * the controller reports and posts that code's translated text. A non-negative final code starts
 * the solve phase and marks the command calibrated, while a missing or negative code resets
 * progress to zero.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Threading;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic
{
    /// <summary>
    /// PostMessage, Translate, IsCalibrated and ProgressLevel come from CalibrationAutoCommandBase.
    /// </summary>
    internal class StereoscopicCalibrationAutoCommand : CalibrationAutoCommandBase
    {
        #region Member Variables

        // Services
        private readonly ILanguageService languageService;

        // Settings
        private readonly StereoscopicCalibrationSettings settings;

        // Robot Communication Service
        private readonly IRobotVisionCalibrationService robotCommService;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StereoscopicCalibrationAutoCommand(ILogService logService,
                                                  ILanguageService languageService,
                                                  INotificationService notificationService,
                                                  IVisionEngineClientService communicationService,
                                                  IRobotVisionCalibrationService robotCommService,
                                                  StereoscopicCalibrationSettings settings)
            : base(logService, languageService, notificationService, communicationService, robotCommService)
        {
            // Initialize member variables
            this.languageService = languageService;
            this.settings = settings;
            this.robotCommService = robotCommService;
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Overridden to perform the auto calibrate operation
        /// </summary>
        protected override void DoCalibration()
        {
            // Start calibration
            PostMessage(Translate("PV_StereoscopicCalibrationAutoCommand_StartingCalibration"), true);
            // All settings are sent before PerformStereoCalibration starts the run, and the key
            // strings are passed to the service exactly as written.
            this.robotCommService.SetStereoCalibrationSetting("ArucoBoard_NumberOfRows", this.settings.CalibrationBoardRows);
            this.robotCommService.SetStereoCalibrationSetting("ArucoBoard_NumberOfColumns", this.settings.CalibrationBoardColumns);
            this.robotCommService.SetStereoCalibrationSetting("ArucoBoard_SqrDist", this.settings.CalibrationBoardSquareDistance);
            this.robotCommService.SetStereoCalibrationSetting("Fiducial_SqrSize", this.settings.FiducialSquareSize);
            this.robotCommService.SetStereoCalibrationSetting("OptimDistToTargetRangeMin", this.settings.OptimalDistanceToTargetMin);
            this.robotCommService.SetStereoCalibrationSetting("OptimDistToTargetRangeMax", this.settings.OptimalDistanceToTargetMax);
            this.robotCommService.SetStereoCalibrationSetting("MinTargetClearance", this.settings.MinimumTargetClearance);
            this.robotCommService.SetStereoCalibrationSetting("ExtraSettlingTime", this.settings.ExtraSettlingTime);
            // The flag is sent as a number: 1 when the J5 gripper is used, 0 otherwise.
            this.robotCommService.SetStereoCalibrationSetting("UseJ5Gripper", this.settings.UseJ5Gripper ? 1 : 0);
            this.robotCommService.SetStereoCalibrationSetting("J5OpenPosition", settings.J5OpenPosition);
            this.robotCommService.SetStereoCalibrationSetting("CameraNumber", this.settings.Camera.CameraNumber);
            this.robotCommService.SetStereoCalibrationSetting("CameraFrameHeight", this.settings.Camera.FrameHeight);
            this.robotCommService.SetStereoCalibrationSetting("CameraFrameWidth", this.settings.Camera.FrameWidth);
            this.robotCommService.SetStereoCalibrationSetting("ProcessName", this.settings.VisionProcess.ProcessName);
            this.robotCommService.SetStereoCalibrationSetting("ToolName", this.settings.VisionTool.InstanceName);
            this.robotCommService.SetStereoCalibrationSetting("PictureLocation", this.settings.PicturePosition);
            // Stays null until the controller reports a code, and a null value after the wait
            // counts as failure below.
            float? calibrationStatus = null;
            Action<float> action = (code) =>
            {
                // Each call overwrites the previous code, so only the last code reported decides
                // success.
                calibrationStatus = code;
                // The float is cast to int before the enum cast, which drops any fraction. For
                // example, 2.7 becomes 2 and -3.0 becomes -3.
                ControllerError error = (ControllerError)((int)code);
                string message;
                // A message is posted only when the language service has text for the code. Codes
                // without text are still recorded.
                if (languageService.TryGetLanguageText(error, out message))
                    PostMessage(languageService.GetLanguageText(error), false);
            };
            robotCommService.PerformStereoCalibration(settings.RobotNumber, action);

            // Wait until the process is complete
            while (robotCommService.IsRunning)
            {
                // Blocks the calling thread in 100 ms steps. The loop has no timeout and ends only
                // when the service clears IsRunning.
                Thread.Sleep(100);
            }

            // Check for completion status and success
            if (calibrationStatus != null && calibrationStatus.Value >= 0)
            {
                // Solve stereo calibraion
                robotCommService.SolveStereoCalibration();

                // Wait until the process is complete
                while (robotCommService.IsRunning)
                {
                    // Waits the same way for the solve phase, so IsCalibrated and progress change
                    // only after the service stops running.
                    Thread.Sleep(100);
                }
                IsCalibrated = true;
                ProgressLevel = 100;
            }
            else
            {
                // Reached when no code arrived or the last code was negative, for example -1.
                ProgressLevel = 0;
            }
        }

        #endregion
    }
}
