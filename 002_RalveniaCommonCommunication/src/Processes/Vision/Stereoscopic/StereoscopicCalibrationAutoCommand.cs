/*
 * Runs an automatic stereo calibration on the robot, then makes the stored calibration file's
 * version match the settings. DoCalibration sends every value from StereoscopicCalibrationSettings
 * to the robot as a named setting and starts the procedure with a status callback. It then polls
 * the robot service until it stops running. The callback keeps the most recent status code and
 * posts translated text for codes that have a language entry. A non-negative final status counts
 * as success and leads to CheckCalibrationVersion, which downloads the camera's Stereo file,
 * rewrites its version if needed and uploads it again.
 */
using System;
using System.Globalization;
using System.Threading;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;

namespace Ralvenia.Common.Communication.Processes.Vision.Stereoscopic
{
    public class StereoscopicCalibrationAutoCommand : CalibrationAutoCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly StereoscopicCalibrationSettings settings;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly IStereoCalibrationVersionService stereoCalibrationVersionService;

        public StereoscopicCalibrationAutoCommand(
            ILogService logService,
            ILanguageService languageService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            IStereoCalibrationVersionService stereoCalibrationVersionService,
            StereoscopicCalibrationSettings settings)
            : base(logService, languageService, communicationService, robotCommService)
        {
            this.languageService = languageService;
            this.settings = settings;
            this.robotCommService = robotCommService;
            this.stereoCalibrationVersionService = stereoCalibrationVersionService;
        }

        protected override void DoCalibration()
        {
            float? calibrationStatus;

            const string MSG_STARTING = "PVCommon_CalibrationAutoCommandBase_StartingCalibration";

            this.PostMessage(Translate(MSG_STARTING), true);

            // configure settings
            this.robotCommService.SetStereoCalibrationSetting("ArucoBoard_NumberOfRows", this.settings.CalibrationBoardRows);
            this.robotCommService.SetStereoCalibrationSetting("ArucoBoard_NumberOfColumns", this.settings.CalibrationBoardColumns);
            this.robotCommService.SetStereoCalibrationSetting("ArucoBoard_SqrDist", this.settings.CalibrationBoardSquareDistance);
            this.robotCommService.SetStereoCalibrationSetting("Fiducial_SqrSize", this.settings.FiducialSquareSize );
            this.robotCommService.SetStereoCalibrationSetting("OptimDistToTargetRangeMin", this.settings.OptimalDistanceToTargetMin);
            this.robotCommService.SetStereoCalibrationSetting("OptimDistToTargetRangeMax", this.settings.OptimalDistanceToTargetMax);
            this.robotCommService.SetStereoCalibrationSetting("MinDistToTarget", this.settings.DistanceToTargetMin);
            this.robotCommService.SetStereoCalibrationSetting("MaxDistToTarget", this.settings.DistanceToTargetMax );
            this.robotCommService.SetStereoCalibrationSetting("MinTargetClearance", this.settings.MinimumTargetClearance);
            this.robotCommService.SetStereoCalibrationSetting("ExtraSettlingTime", this.settings.ExtraSettlingTime);
            this.robotCommService.SetStereoCalibrationSetting("CameraNumber", this.settings.Camera.CameraNumber);
            this.robotCommService.SetStereoCalibrationSetting("CameraFrameHeight", this.settings.Camera.FrameHeight);
            this.robotCommService.SetStereoCalibrationSetting("CameraFrameWidth", this.settings.Camera.FrameWidth);
            // CalibrationMode goes through Convert.ToInt32 so the robot receives it as an integer.
            this.robotCommService.SetStereoCalibrationSetting("DoubleSidedStereoMove", Convert.ToInt32(this.settings.CalibrationMode));
            this.robotCommService.SetStereoCalibrationSetting("WristAxisIdx", this.settings.WristAxis);
            // Invariant culture keeps the date text in one format, whatever the PC's regional
            // settings are.
            this.robotCommService.SetStereoCalibrationSetting("StereoCalDateTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
            this.robotCommService.SetStereoCalibrationSetting("GDSversion", this.settings.ClientVersionNumber);
            this.robotCommService.SetStereoCalibrationSetting("ProcessName", this.settings.VisionProcess.ProcessName);
            this.robotCommService.SetStereoCalibrationSetting("ToolName", this.settings.VisionTool.InstanceName);
            this.robotCommService.SetStereoCalibrationSetting("PictureLocation", this.settings.PicturePosition);
            this.robotCommService.SetStereoCalibrationSetting("SharpProcessName", this.settings.SharpnessProcess.ProcessName);
            this.robotCommService.SetStereoCalibrationSetting("SharpToolName", this.settings.SharpnessTool.InstanceName);
            this.robotCommService.SetStereoCalibrationSetting("StartCameraToBoardDist", this.settings.CameraToBoardStartingDistance);
            // The flag is sent as 1 for true and 0 for false.
            this.robotCommService.SetStereoCalibrationSetting("StopCalibrationOnPoorFocus", this.settings.StopProcessOnPoorFocus == false ? 0 : 1);
            this.robotCommService.SetStereoCalibrationSetting("SharpnessThreshold", this.settings.MinimumSharpness);
            this.robotCommService.SetStereoCalibrationSetting("CameraDirection", (int)this.settings.CameraDirection);

            // When the settings do not allow it, no StereoRotationAngle value is sent in this run.
            if (this.settings.CanSetStereoRotationAngle == true)
            {
                this.robotCommService.SetStereoCalibrationSetting("StereoRotationAngle", this.settings.StereoRotationAngle);
            }

            // Reset so that a run which receives no status leaves it null, and the check below
            // treats that run as failed.
            calibrationStatus = null;

            // define callback for receiving updates about the calibration
            Action<float> statusCallback = code =>
            {
                // The lambda captures the local variable itself, so each call overwrites it and
                // the check after the loop sees only the last code received.
                calibrationStatus = code;

                // handle the error code
                ControllerError status = (ControllerError)code;
                string languageKey;

                // The float code is cast to ControllerError so it can be looked up as a language
                // entry, e.g. 3.0 becomes ControllerError value 3. A code without an entry posts
                // nothing.
                if (languageService.TryGetLanguageText(status, out languageKey))
                {
                    PostMessage(languageService.GetLanguageText(status), false);
                }
            };

            // request the stereoscopic calibration procedure is performed
            robotCommService.PerformStereoCalibration(this.settings.RobotNumber, statusCallback);

            // wait for the task to complete
            while (robotCommService.IsRunning)
            {
                // Polls every 100 ms and blocks this thread until IsRunning turns false, so the
                // status checked below is the last one received before the robot finished.
                Thread.Sleep(100);
            }

            // handle completion
            if (calibrationStatus.HasValue && calibrationStatus >= 0)
            {
                // Called before IsCalibrated is set, so if it throws, the exception leaves
                // DoCalibration with IsCalibrated and ProgressLevel unchanged.
                this.CheckCalibrationVersion();

                IsCalibrated = true;
                ProgressLevel = 100;
            }
            else
            {
                // A negative last status, or none at all, resets progress to 0 and leaves
                // IsCalibrated unset.
                ProgressLevel = 0;
            }
        }

        /// <summary>
        /// Makes the camera's calibration file on the controller carry
        /// settings.CurrentCalibrationVersion, working on a local temp copy; a file that already
        /// has that version is not uploaded.
        /// </summary>
        private void CheckCalibrationVersion()
        {
            // copy the current file from disk and read the current version
            string calibrationFolder = StereoCalibrationVersionService.CalibrationDirectory;
            // With camera number 2 the name is Stereo2.pvs.
            string fileName = $"Stereo{this.settings.Camera.CameraNumber}.pvs";
            // Joined with no separator, so CalibrationDirectory must end with one.
            string filePath = $"{calibrationFolder}{fileName}";

            FileSystemHelper fileSystem = robotCommService.Helper.FileSystem;
            string tempFile = FileUtils.GetTempFile(".pvs");

            // The finally deletes the temp copy whether the version check succeeds, fails or
            // throws.
            try
            {
                // copy down the file from the controller
                fileSystem.GetFile(filePath, tempFile);

                // read the current version of the content
                int currentVersion;

                // get the version
                if (stereoCalibrationVersionService.TryGetVersion(tempFile, out currentVersion) == true)
                {
                    // compare the version number of the calibration
                    if (currentVersion != this.settings.CurrentCalibrationVersion)
                    {
                        // update the version
                        if (stereoCalibrationVersionService.ChangeVersion(tempFile, this.settings.CurrentCalibrationVersion) == true)
                        {
                            // copy the file back to the controller
                            fileSystem.PutFile(tempFile, calibrationFolder, fileName);
                        }
                        else
                        {
                            // A version that cannot be rewritten is posted to the user and also
                            // thrown, so the caller does not mark the calibration done.
                            const string MSG_ERROR = "Common_StereoscopicCalibrationAutoCommand_UnableToModifyCalibrationFileVersion";
                            string errorMessage = Translate(MSG_ERROR);

                            this.PostMessage(errorMessage, false);
                            throw new InvalidOperationException(errorMessage);
                        }
                    }
                }
                else
                {
                    // The same handling applies when the file's version cannot be read at all.
                    const string MSG_ERROR = "Common_StereoscopicCalibrationAutoCommand_UnableToReadCalibrationFileVersion";
                    string errorMessage = Translate(MSG_ERROR);

                    this.PostMessage(errorMessage, false);
                    throw new InvalidOperationException(errorMessage);
                }
            }
            finally
            {
                FileUtils.DeleteFile(tempFile);
            }
        }
    }
}
