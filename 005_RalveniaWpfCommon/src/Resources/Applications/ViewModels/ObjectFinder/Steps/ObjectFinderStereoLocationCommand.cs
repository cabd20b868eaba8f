/*
 * Measures the plane the object rests on by locating a fiducial marker in stereo through the robot
 * vision calibration service. The result is stored as the pick's VisionPlane. DoLocation connects
 * to the controller and sets the fiducial tool's dictionary for the selected fiducial type. It
 * then sends stereo locate settings, including the marker number, starts the request and polls
 * until the service stops. The location and errors come back through callbacks into locals, and a
 * finally block detaches the handler and disconnects. The stored plane's Z later becomes
 * FixedZHeight when the object itself is located.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    public class ObjectFinderStereoLocationCommand : LocateTargetCommandBase
    {
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
        private readonly ControllerHelper controllerHelper;
        private readonly ObjectFinderPickProperties properties;
        private readonly Func<string> fiducialToolFunction;
        private readonly Func<string> processFunction;
        private readonly int robotNumber;
        private readonly VisionProjectClientHelper visionProjectClientHelper;

        public ObjectFinderStereoLocationCommand(ILogService logService, IVisionEngineClientService visionEngineClientService, 
            IRobotVisionCalibrationService robotVisionCalibrationService, ControllerHelper controllerHelper, ObjectFinderPickProperties properties, 
            Func<string> fiducialToolFunction, Func<string> processFunction, int robotNumber) : base(logService, visionEngineClientService, robotVisionCalibrationService)
        {
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.controllerHelper = controllerHelper;
            this.properties = properties;
            this.fiducialToolFunction = fiducialToolFunction;
            this.processFunction = processFunction;
            this.robotNumber = robotNumber;
            this.visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
        }

        /// <summary>
        /// Unlike the object locate, fiducial and train commands, this does not check whether the
        /// vision engine is busy. It only checks that the engine is connected and this command is
        /// idle.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return visionEngineClientService.IsConnected && !IsRunning;
        }

        protected override void DoLocation()
        {
            GplLocation updatedLocation = null;
            // The callbacks only record into these locals. They are examined after polling ends,
            // so the outcome is handled in DoLocation itself.
            Action<GplLocation> updateAction = new Action<GplLocation>(l => updatedLocation = l);
            Exception updateException = null;
            Action<Exception> exceptionAction = new Action<Exception>(ex => updateException = ex);

            // The connection is made before the tool and process names are resolved and outside
            // the try block. If a name function throws or Connect fails, the finally block's
            // disconnect is skipped; the stereo step disconnects a still-connected service when it
            // is left.
            robotVisionCalibrationService.Connect(controllerHelper.Address);

            var toolName = fiducialToolFunction();
            var processName = processFunction();

            try
            {
                robotVisionCalibrationService.ErrorDetected += exceptionAction;

                //Set up the tool to the current fiducial type
                var visionProperties = properties.VisionProperties;
                visionProjectClientHelper.SetToolProperty(toolName, "dictionaryconfiguration", visionProperties.FiducialType.ToString());

                //Set up the robot settings
                robotVisionCalibrationService.SetLocateTargetSetting("RobotNumber", robotNumber);
                robotVisionCalibrationService.SetLocateTargetSetting("CameraNumber", visionProperties.CameraNumber);
                // IsStereoCal 1 with FiducialMode 1 requests a stereo locate of a fiducial, and
                // Aruco1Num gives the marker to find. No FixedZHeight is sent, since this run is
                // what fills VisionPlane.
                robotVisionCalibrationService.SetLocateTargetSetting("IsStereoCal", 1);
                robotVisionCalibrationService.SetLocateTargetSetting("ProcessName", processName);
                robotVisionCalibrationService.SetLocateTargetSetting("ToolName", toolName);
                robotVisionCalibrationService.SetLocateTargetSetting("FiducialMode", 1);
                robotVisionCalibrationService.SetLocateTargetSetting("Aruco1Num", visionProperties.ArucoNumber);
                robotVisionCalibrationService.SetLocateTargetSetting("CalculateOptimalDistanceToTarget", 1);
                robotVisionCalibrationService.SetLocateTargetSetting("OptimumWindowScaleFactor", 2.0);
                robotVisionCalibrationService.SetLocateTargetSetting("UseJ5Gripper", 0);
                robotVisionCalibrationService.SetLocateTargetSetting("WristAxisIdx", visionProperties.WristAxis);

                //Give it the location request
                robotVisionCalibrationService.LocateTarget(robotNumber, updateAction);

                while (robotVisionCalibrationService.IsRunning) System.Threading.Thread.Sleep(100);
                // This is checked only after the 100 ms polling loop above finishes, and that loop
                // has no time limit. A reported error is rethrown wrapped, and VisionPlane stays
                // unchanged.
                if (updateException != null) throw new AggregateException(updateException);

                if (updatedLocation != null)
                {
                    // The stereo step watches for changes to this property and uses them to enable
                    // its Next button.
                    properties.VisionPlane = updatedLocation;
                }
            }
            finally
            {
                robotVisionCalibrationService.ErrorDetected -= exceptionAction;
                robotVisionCalibrationService.Disconnect();
            }
        }
    }
}
