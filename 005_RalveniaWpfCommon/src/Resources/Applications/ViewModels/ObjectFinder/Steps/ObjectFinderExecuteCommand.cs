/*
 * Locates the trained object model through the robot vision calibration service and stores the
 * pose it finds as the pick's vision position. A run resolves the process and tool names and
 * connects the calibration service to the controller's address. It then writes the model name into
 * the vision tool, pushes a block of locate-target settings, starts the locate request and polls
 * until the service stops. The location and any error come back through callbacks that only write
 * to locals, which are read after polling ends. Once the try block is entered, the error handler
 * is always detached and the service disconnected.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    public class ObjectFinderExecuteCommand : BackgroundCommandBase
    {
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IRobotVisionCalibrationService robotVisionCalibrationService;
        private readonly ControllerHelper controllerHelper;
        /// <summary>
        /// Shared pick state. VisionProperties supplies the model, camera and wrist axis,
        /// VisionPlane supplies the fixed Z height, and VisionPosition receives the result.
        /// </summary>
        private readonly ObjectFinderPickProperties properties;
        /// <summary>
        /// Evaluated at the start of each execution rather than at construction, so the names
        /// current at run time are used.
        /// </summary>
        private readonly Func<string> processFunction;
        private readonly Func<string> toolFunction;
        private readonly VisionProjectClientHelper visionProjectClientHelper;
        private readonly int robotNumber;

        public ObjectFinderExecuteCommand(ILogService logService, IVisionEngineClientService visionEngineClientService, IRobotVisionCalibrationService robotVisionCalibrationService, ControllerHelper controllerHelper, 
            ObjectFinderPickProperties properties, Func<string> processFunction, Func<string> toolFunction, int robotNumber) : base(logService)
        {
            this.visionEngineClientService = visionEngineClientService;
            this.robotVisionCalibrationService = robotVisionCalibrationService;
            this.controllerHelper = controllerHelper;
            this.properties = properties;
            this.processFunction = processFunction;
            this.toolFunction = toolFunction;
            this.robotNumber = robotNumber;
            this.visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
        }

        /// <summary>
        /// Enabled only while the vision engine is connected and idle and this command is not
        /// already running.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return visionEngineClientService.IsConnected && !visionEngineClientService.IsRunning && !IsRunning;
        }

        protected override void OnExecute()
        {
            GplLocation updatedLocation = null;
            // The callbacks only assign these locals. Their values are examined after the polling
            // loop, so nothing is written to the properties from inside a callback.
            Action<GplLocation> updateAction = new Action<GplLocation>(l => updatedLocation = l);
            Exception updateException = null;
            Action<Exception> exceptionAction = new Action<Exception>(ex => updateException = ex);

            var processName = processFunction();
            var toolName = toolFunction();
            
            // Connect is called before the try block, so if it throws, neither the handler
            // subscription nor the finally block's disconnect takes place.
            robotVisionCalibrationService.Connect(controllerHelper.Address);

            try
            {
                robotVisionCalibrationService.ErrorDetected += exceptionAction;

                //Set up the tool to the current model
                var visionProperties = properties.VisionProperties;
                visionProjectClientHelper.SetToolProperty(toolName, "template1name", visionProperties.ModelName);

                //Set up the robot settings
                robotVisionCalibrationService.SetLocateTargetSetting("RobotNumber", robotNumber);
                robotVisionCalibrationService.SetLocateTargetSetting("CameraNumber", visionProperties.CameraNumber);
                // IsStereoCal is 0 here: a single locate against a fixed height, where the stereo
                // plane location sends 1.
                robotVisionCalibrationService.SetLocateTargetSetting("IsStereoCal", 0);
                robotVisionCalibrationService.SetLocateTargetSetting("ProcessName", processName);
                robotVisionCalibrationService.SetLocateTargetSetting("ToolName", toolName);
                robotVisionCalibrationService.SetLocateTargetSetting("CalculateOptimalDistanceToTarget", 1);
                robotVisionCalibrationService.SetLocateTargetSetting("OptimumWindowScaleFactor", 2.0);
                robotVisionCalibrationService.SetLocateTargetSetting("UseJ5Gripper", 0);
                robotVisionCalibrationService.SetLocateTargetSetting("WristAxisIdx", visionProperties.WristAxis);
                // The Z height comes from VisionPlane, so the stereo location step must already
                // have stored a plane. A null VisionPlane throws here, and the finally block still
                // detaches and disconnects.
                robotVisionCalibrationService.SetLocateTargetSetting("FixedZHeight", properties.VisionPlane.Z);

                //Give it the location request
                robotVisionCalibrationService.LocateTarget(robotNumber, updateAction);

                while (robotVisionCalibrationService.IsRunning) System.Threading.Thread.Sleep(100);
                // An error reported through ErrorDetected during the locate is rethrown wrapped in
                // an AggregateException, and VisionPosition keeps its old value.
                if (updateException != null) throw new AggregateException(updateException);

                // If the locate ends with no error and no location, VisionPosition keeps its
                // previous value.
                if (updatedLocation != null)
                {
                    properties.VisionPosition = updatedLocation;
                }
            }
            finally
            {
                // A new handler is attached on each execution, so detaching it here keeps one
                // run's handler from capturing errors from later runs.
                robotVisionCalibrationService.ErrorDetected -= exceptionAction;
                robotVisionCalibrationService.Disconnect();
            }
        }
    }
}
