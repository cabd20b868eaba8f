/*
 * Runs an automatic teach pass over a pallet. It sends the locate-target settings to the robot,
 * computes one camera pose per pallet slot from the pallet frame, then for each pose moves the
 * robot there, asks it to locate the target and records the returned location in the shared
 * AutoTeachSettings. Progress is reported as a percentage per slot. The run returns early when
 * AbortCalibration is set after a move or locate, and a slot without a located target throws.
 * MarkDone, which sets AllLocationsFound, is reached only after every slot has produced a
 * location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision.AutoTeach
{
    public class AutoTeachCommand : CalibrationAutoCommandBase
    {
        /// <summary>
        /// Timeout passed to WaitCondition while waiting for each move to finish.
        /// </summary>
        private const int CommandWaitTime = 60000;
        private readonly ILanguageService languageService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly AutoTeachSettings settings;
        private readonly IEnumerable<GplProjectData> projectData;

        

        #region Constructors
        public AutoTeachCommand
        (
            ILogService logService,
            ILanguageService languageService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            AutoTeachSettings settings, 
            IEnumerable<GplProjectData> projectData
        ) : base(logService, languageService, communicationService, robotCommService)
        {
            this.languageService = languageService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.settings = settings;
            this.projectData = projectData;
        }
        #endregion

        #region Protected
        protected override void DoCalibration()
        {
            ProgressLevel = 0;
            UpdateVisionParameters();
            GplTransform[] positions = CalculatePicturePositions();
            // With a weight of 1, every slot adds an equal share: 4 positions give 0.25 each and
            // progress 25, 50, 75, 100, set before each slot's move. With zero slots the loop does
            // not run and MarkDone is reached with no locations.
            const double commandWeight = 1.0 / 1.0;
            double levelPerCommand = 1.0 / positions.Length;
            double current = 0.0;
            // Clears earlier results and AllLocationsFound first, so an aborted or failed run
            // leaves only partial results and the flag false.
            settings.ClearLocations();
            foreach (GplTransform location in positions)
            {
                // Locate
                current += levelPerCommand * commandWeight;
                ProgressLevel = (int)(current * 100.0);
                MoveLoc(location);
                // Abort is checked after each blocking step; returning here skips MarkDone.
                if (AbortCalibration)
                {
                    return;
                }
                GplLocation updatedLocation = LocateTarget();
                if (AbortCalibration)
                {
                    return;
                }
                if (updatedLocation == null)
                {
                    // A slot whose marker was not located cannot be recorded.
                    throw new InvalidOperationException();
                }
                settings.AddLocation(updatedLocation);
            }

            settings.MarkDone();
        }
        #endregion

        #region Private
        /// <summary>
        /// Finds the pallet location's reference frame by a case-insensitive name match and creates
        /// one pose per slot, rows × columns × layers (a 2×3×1 frame gives slots 0 to 5). Each
        /// slot's relative transform is composed with the pallet location as relative *
        /// CartesianLocation. A missing frame or any slot that fails to resolve throws, the latter
        /// with the localized status text.
        /// </summary>
        private GplTransform[] CalculatePicturePositions()
        {
            List<GplTransform> positions = new List<GplTransform>();
            LocationData targetPoint = settings.PalletLocation;
            // Get frame of target array
            FrameData frame = projectData.OfType<FrameData>().FirstOrDefault((pd) => string.Compare(pd.Name, targetPoint.RefFrame, true) == 0);
            if (frame == null)
            {
                throw new InvalidOperationException();
            }

            // Calculate all positions
            LocationTeachUtils locationTeachUtils = new LocationTeachUtils(projectData);
            for (int slot = 0; slot < frame.PalletMaxRows * frame.PalletMaxColumns * frame.PalletMaxLayers; ++slot)
            {
                LocationTeachStatus relativeResult = locationTeachUtils.ResolvePosition(frame, slot, out GplTransform relative);
                if (relativeResult != LocationTeachStatus.Success)
                {
                    throw new InvalidOperationException(languageService.GetLanguageText(relativeResult));
                }

                GplTransform position = relative * targetPoint.CartesianLocation;
                positions.Add(position);
            }

            return positions.ToArray();
        }

        /// <summary>
        /// Sent before any move so every LocateTarget call in the run uses these values; the
        /// boolean goes as 1/0, enums as their integer values, and UseJ5Gripper is always 0.
        /// </summary>
        private void UpdateVisionParameters()
        {
            robotCommService.SetLocateTargetSetting("RobotNumber", settings.RobotNumber);
            robotCommService.SetLocateTargetSetting("CameraNumber", settings.Camera.CameraNumber);
            robotCommService.SetLocateTargetSetting("IsStereoCal", settings.UseStereoCalibration ? 1 : 0);
            robotCommService.SetLocateTargetSetting("ProcessName", settings.VisionProcess.ProcessName);
            robotCommService.SetLocateTargetSetting("ToolName", settings.VisionTool.InstanceName);
            robotCommService.SetLocateTargetSetting("FiducialMode", (int)settings.FiducialMode);
            robotCommService.SetLocateTargetSetting("Aruco1Num", settings.Aruco1Number);
            robotCommService.SetLocateTargetSetting("Aruco2Num", settings.Aruco2Number);
            robotCommService.SetLocateTargetSetting("DistanceBetweenArucos", settings.DistanceBetweenArucos);
            robotCommService.SetLocateTargetSetting("OptimalDistanceToTarget", settings.OptimalDistanceToTarget);
            robotCommService.SetLocateTargetSetting("OptimumWindowScaleFactor", settings.OptimumWindowScaleFactor);
            robotCommService.SetLocateTargetSetting("UseJ5Gripper", 0);
            robotCommService.SetLocateTargetSetting("FixedZHeight", settings.FixedZHeight);
            robotCommService.SetLocateTargetSetting("WristAxisIdx", settings.WristAxis);
            robotCommService.SetLocateTargetSetting("DualStereoOrientation", (int)settings.DualStereoOrientation);
        }

        /// <summary>
        /// Wraps the transform in a GplLocation, commands the move and blocks until the robot stops
        /// running or the wait times out.
        /// </summary>
        private void MoveLoc(GplTransform location)
        {
            GplLocation updatedLocation = new GplLocation(location);
            robotCommService.MoveLocation(updatedLocation);
            WaitCondition(() => !robotCommService.IsRunning, CommandWaitTime);
        }

        /// <summary>
        /// The callback stores the robot's result. The loop polls IsRunning every 100 ms with no
        /// timeout. If the callback never fires before the robot stops, null is returned and
        /// DoCalibration throws.
        /// </summary>
        private GplLocation LocateTarget()
        {
            GplLocation updatedLocation = null;
            Action<GplLocation> cb = l => { updatedLocation = l; };
            robotCommService.LocateTarget(settings.RobotNumber, cb);
            while (robotCommService.IsRunning)
            {
                Thread.Sleep(100);
            }

            return updatedLocation;
        }
        #endregion
    }
}
