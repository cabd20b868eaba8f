/*
 * Runs an automatic upward-camera calibration that fills the shared RobotToCameraCalibrationData
 * with four pairs of robot and vision points. DoCalibration moves the robot to the camera's
 * picture position, reads its location, locks the joints and finds the target once to derive four
 * sample positions around that start. At each position the robot is moved, optionally at four roll
 * angles, an image is acquired and the vision process is run, and the target X/Y values are
 * averaged. Each robot or vision step sends a request and then polls with WaitCondition until the
 * service is idle or a reply arrives. The AbortCalibration flag, which the base class sets on a
 * robot error, is checked between steps and makes the method return early.
 */
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Text;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Upward
{
    /// <summary>
    /// Provides the command to allow the calibration of the fixed camera to fit the robot.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.BackgroundCommandBase" />
    internal class UpwardCalibrationAutoCommand : CalibrationAutoCommandBase
    {
        // Private reference to robot comm services
        private readonly ILanguageService languageService;
        /// <summary>
        /// Separate references are kept here because the base class holds its copies of these
        /// services in private fields.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly UpwardCalibrationSettings settings;
        private readonly RobotToCameraCalibrationData calibrationData;
        private readonly object lockObject;
        private readonly StringBuilder messageLog;

        /// <summary>
        /// Initializes when the <see cref="UpwardCalibrationAutoCommand" /> class.
        /// </summary>
        /// <param name="logService">The log service.</param>
        /// <param name="languageService">The language service.</param>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="robotCommService">The robot comm service.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="calibrationData">The calibration data.</param>
        public UpwardCalibrationAutoCommand(ILogService logService, ILanguageService languageService, INotificationService notificationService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, UpwardCalibrationSettings settings, RobotToCameraCalibrationData calibrationData)
            : base(logService, languageService, notificationService, communicationService, robotCommService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.settings = settings;
            this.calibrationData = calibrationData;
            this.lockObject = new object();
            this.messageLog = new StringBuilder();
        }

        /// <summary>
        /// Gets the current robot location.
        /// </summary>
        /// <returns>The robot's current location.</returns>
        private GplLocation GetCurrentRobotLocation()
        {
            // Null means no reply yet; the callback fills it in, and it stays null if no reply
            // arrives within the wait.
            GplLocation locationToReturn = null;

            // The tool transform passed to the callback is ignored; only the location is kept.
            Action<GplLocation, Ralvenia.Common.Core.Util.GplTransform> callback = (GplLocation location, Ralvenia.Common.Core.Util.GplTransform tool) =>
            {
                locationToReturn = location;
            };

            this.robotCommService.GetRobotLocation(this.settings.RobotNumber, callback);
            this.WaitCondition(() =>
            {
                return locationToReturn != null;
            }, 15000);

            return locationToReturn;
        }

        /// <summary>
        /// Locks the robot's joints.
        /// </summary>
        private void LockJoints()
        {
            this.robotCommService.LockJoints();
            // Blocks until the robot service stops reporting IsRunning, so the next move does not
            // start while joints are still being locked.
            this.WaitCondition(() =>
            {
                return !this.robotCommService.IsRunning;
            }, 15000);
        }

        /// <summary>
        /// Moves the robot to the specified location.
        /// </summary>
        /// <param name="location">The location.</param>
        private void MoveLoc(GplLocation location)
        {
            this.robotCommService.MoveLocation(location);
            this.WaitCondition(() =>
            {
                return !this.robotCommService.IsRunning;
            }, 15000);
        }

        /// <summary>
        /// Moves the robot to the picture postion.
        /// </summary>
        private void MovePicture()
        {
            // The picture position is looked up by camera number, so the settings must have a
            // Camera assigned before the command runs.
            this.robotCommService.MovePicturePosition(this.settings.Camera.CameraNumber);
            this.WaitCondition(() =>
            {
                return !this.robotCommService.IsRunning;
            }, 15000);
        }

        /// <summary>
        /// Takes the picture.
        /// </summary>
        private void TakePicture()
        {
            // Taking a picture
            this.communicationService.AcquireImage(this.settings.Camera.CameraNumber);
            this.WaitCondition(() =>
            {
                return !this.communicationService.IsRunning;
            }, 15000);
        }

        /// <summary>
        /// Finds the target.
        /// </summary>
        /// <returns>The gpl location of the target.</returns>
        /// <exception cref="System.InvalidOperationException"></exception>
        private GplLocation FindTarget()
        {
            var tool = this.settings.VisionTool;
            var project = this.settings.VisionProcess;
            // The results counter is read before the process runs so the wait below can tell a
            // fresh result set from the previous one.
            var iInitialCounter = tool.ResultsCounter;
            this.communicationService.RunVisionProcess(project.ProcessName);
            this.WaitCondition(() =>
            {
                return !this.communicationService.IsRunning;
            }, 15000);

            // Waits a shorter limit of 1000 for the tool to publish new results after the process
            // itself has finished.
            this.WaitCondition(() => iInitialCounter != tool.ResultsCounter, 1000);
            // Exactly one result is required; zero or several throw, and the base OnExecute
            // catches the exception, shows it and resets progress to 0.
            if (tool.Results.Length != 1)
            {
                throw new InvalidOperationException(this.Translate("PV_RobotVisionCalibration_VisionTargetNotFound"));
            }

            // Width, Height and TargetRadius are not measured; they come from the configured
            // TargetSize, so TargetRadius is always half of it.
            var result = tool.Results.First();
            // Getting the target
            return new GplLocation() { 
                X = result.XPosition, 
                Y = result.YPosition, 
                Roll = result.ThetaPosition, 
                Width = this.settings.TargetSize, 
                Height = this.settings.TargetSize,
                TargetRadius = this.settings.TargetSize/2
            };
        }

        /// <summary>
        /// Does the calibration.
        /// </summary>
        protected override void DoCalibration()
        {
            // Resetting the calibration data
            this.calibrationData.Reset();
            // Progress starts at 5 and rises by 20 per sample point (25, 45, 65, 85) before
            // jumping to 100 on completion.
            this.ProgressLevel = 5;

            // Moving to the picture position
            this.MovePicture();

            // Getting the current location
            var startingLocation = this.GetCurrentRobotLocation();

            // Locking the joints
            this.LockJoints();

            // Beginning the process
            this.PostMessage(this.Translate("PV_RobotVisionCalibration_Starting"), true);
            var messageText = string.Format(this.Translate("PV_RobotVisionCalibration_RobotStartingPoint"), startingLocation.X, startingLocation.Y);
            this.PostMessage(messageText);

            // Getting the offset locations
            var locations = new GplLocation[4];
            // Every sample location starts as a copy of the starting pose, so each of the four
            // later differs from it on one axis only.
            for (var i = 0; i < locations.Length; i++)
            {
                locations[i] = new GplLocation();
                locations[i].X = startingLocation.X;
                locations[i].Y = startingLocation.Y;
                locations[i].Z = startingLocation.Z;
                locations[i].Roll = startingLocation.Roll;
                locations[i].ZClearance = startingLocation.ZClearance;
            }

            this.TakePicture();
            var target = this.FindTarget();
            var iTargetSize = this.settings.TargetSize;
            // Because TargetRadius is TargetSize/2, each offset works out to -TargetSize/4; with
            // TargetSize 40 the points are X-10, X+10, Y-10 and Y+10 around the start.
            locations[0].X = startingLocation.X + iTargetSize / 2 - target.TargetRadius * 1.5;
            locations[1].X = startingLocation.X - iTargetSize / 2 + target.TargetRadius * 1.5;
            locations[2].Y = startingLocation.Y + iTargetSize / 2 - target.TargetRadius * 1.5;
            locations[3].Y = startingLocation.Y - iTargetSize / 2 + target.TargetRadius * 1.5;

            // Collecting each of the points
            for (var i = 0; i < 4; i++)
            {
                // Progress is raised before the abort check, so an abort still advances it once,
                // though the base class then sets it back to 0.
                this.ProgressLevel += 20;

                // Returning here leaves the remaining calibration points at the zero values
                // written by Reset, so AllPointsDefined stays false.
                if (this.AbortCalibration)
                {
                    return;
                }

                this.PostMessage(string.Format(this.Translate("PV_RobotVisionCalibration_MovingRobotToPosition"), i + 1));
                messageText = string.Format(this.Translate("PV_RobotVisionCalibration_RobotSamplePoint"), locations[i].X, locations[i].Y);
                this.PostMessage(messageText);

                // Taking the picture at this position
                var targets = new GplLocation[4];
                var iSumX = 0.0;
                var iSumY = 0.0;

                // With rotation allowed the target is sampled at rolls of 0, 90, 180 and 270
                // degrees from the start; the targets array is sized for that maximum of four.
                var iIterations = this.settings.AllowRotation ? 4 : 1;
                for (var j = 0; j < iIterations; j++)
                {
                    if (this.AbortCalibration)
                    {
                        return;
                    }

                    // Rotating clockwise by 0, 90, 180, 270, etc.
                    locations[i].Roll = startingLocation.Roll + j * 90;
                    // Each rotated pose is moved to and imaged before the target is found, so
                    // every sample reflects the robot at rest at that roll.
                    this.MoveLoc(locations[i]);
                    this.TakePicture();
                    targets[j] = this.FindTarget();
                    messageText = string.Format(this.Translate("PV_RobotVisionCalibration_VisionSamplePoint"), targets[j].X, targets[j].Y, locations[i].Roll);
                    this.PostMessage(messageText);

                    // Only X and Y are summed; the roll reported by the vision tool is not used in
                    // the average.
                    iSumX += targets[j].X;
                    iSumY += targets[j].Y;
                }

                // Checked again after the inner loop so an error during the last rotation does not
                // store a partial average.
                if (this.AbortCalibration)
                {
                    return;
                }

                // Computing the average
                var iAvgX = iSumX / iIterations;
                // For example, vision X values of 10, 12, 11 and 11 over four rotations average to
                // 11.
                var iAvgY = iSumY / iIterations;
                // Z is stored as 0 for both the vision and robot points, so the pair describes a
                // planar mapping.
                this.calibrationData.SetVisionLocation(i, iAvgX, iAvgY, 0);
                // The robot point stores the sample X/Y, not the pose after rotation; roll is not
                // recorded.
                this.calibrationData.SetRobotLocation(i, locations[i].X, locations[i].Y, 0);
            }

            // Restoring the camera to the acquisition position.
            this.MovePicture();

            // Reached only after all four points are collected and the robot is back at the
            // picture position.
            this.ProgressLevel = 100;
        }
    }
}
