using System;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps
{
	/// <summary>
	/// Command that locates the target
	/// </summary>
	public class DualStereoLocationCommand : LocateTargetCommandBase
	{
		#region Properties

		/// <summary>
		/// Gets the vision engine client service.
		/// </summary>
		private readonly IVisionEngineClientService visionEngineClientService;

		/// <summary>
		/// Gets the service that computes the calibration.
		/// </summary>
		private readonly IRobotVisionCalibrationService robotVisionCalibrationService;

		/// <summary>
		/// Gets the helper for communication
		/// </summary>
		private readonly ControllerHelper controllerHelper;

		/// <summary>
		/// Gets the properties
		/// </summary>
		private readonly DualStereoProperties properties;

		/// <summary>
		/// Gets the function that determines the tool name to use
		/// </summary>
		private readonly Func<string> fiducialToolFunction;

		/// <summary>
		/// Gets the function that gets the process name
		/// </summary>
		private readonly Func<string> processFunction;

		/// <summary>
		/// Gets the robot number
		/// </summary>
		private readonly int robotNumber;

		/// <summary>
		/// Gets the vision project helper
		/// </summary>
		private readonly VisionProjectClientHelper visionProjectClientHelper;

		#endregion

		#region Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="DualStereoLocationCommand"/> class.
		/// </summary>
		/// <param name="logService">The log service.</param>
		/// <param name="visionEngineClientService">The vision communication service.</param>
		/// <param name="robotVisionCalibrationService">The robot communication service.</param>
		/// <param name="controllerHelper">The communication helper.</param>
		/// <param name="properties">The properties.</param>
		/// <param name="fiducialToolFunction">The fiducial tool function.</param>
		/// <param name="processFunction">The process function.</param>
		/// <param name="robotNumber">The robot number</param>
		public DualStereoLocationCommand(ILogService logService, IVisionEngineClientService visionEngineClientService, IRobotVisionCalibrationService robotVisionCalibrationService, ControllerHelper controllerHelper, DualStereoProperties properties, Func<string> fiducialToolFunction, Func<string> processFunction, 
			int robotNumber)
			: base(logService, visionEngineClientService, robotVisionCalibrationService)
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
		/// Determines whether this instance can execute.
		/// </summary>
		/// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
		protected override bool OnCanExecute()
		{
			return visionEngineClientService.IsConnected && !IsRunning;
		}

		/// <summary>
		/// Perform the actual computation.
		/// </summary>
		protected override void DoLocation()
		{
			// create response
			GplLocation updatedLocation = null;
			// The callbacks only capture values; they are checked after the wait loop finishes.
			Action<GplLocation> onUpdate = (l) => { updatedLocation = l; };
			Exception exception = null;
			Action<Exception> onError = (ex) => { exception = ex; };

			// connect
			robotVisionCalibrationService.Connect(controllerHelper.Address, null);

			var fiducialToolName = fiducialToolFunction();
			var processName = processFunction();
			try
			{
				// Subscribed inside the try so the finally block always unsubscribes it, even when
				// a setting call throws.
				robotVisionCalibrationService.ErrorDetected += onError;

				var projectProperties = properties.VisionProperties;
				// The tool dictionary must match the configured fiducial type before the
				// controller runs the tool.
				visionProjectClientHelper.SetToolProperty(fiducialToolName, "dictionaryconfiguration", projectProperties.FiducialType.ToString());

				robotVisionCalibrationService.SetLocateTargetSetting("RobotNumber", robotNumber);
				robotVisionCalibrationService.SetLocateTargetSetting("CameraNumber", projectProperties.CameraNumber);
				robotVisionCalibrationService.SetLocateTargetSetting("IsStereoCal", 1);
				robotVisionCalibrationService.SetLocateTargetSetting("ProcessName", processName);
				robotVisionCalibrationService.SetLocateTargetSetting("ToolName", fiducialToolName);
				// The controller reads these settings on LocateTarget, so all must be set before
				// the request is sent.
				robotVisionCalibrationService.SetLocateTargetSetting("FiducialMode", 0);
				robotVisionCalibrationService.SetLocateTargetSetting("Aruco1Num", projectProperties.Aruco1Number);
				robotVisionCalibrationService.SetLocateTargetSetting("Aruco2Num", projectProperties.Aruco2Number);
				robotVisionCalibrationService.SetLocateTargetSetting("DistanceBetweenArucos", projectProperties.DistanceBetweenArucos);
				robotVisionCalibrationService.SetLocateTargetSetting("CalculateOptimalDistanceToTarget", 1);
				robotVisionCalibrationService.SetLocateTargetSetting("OptimumWindowScaleFactor", 1.0);
				robotVisionCalibrationService.SetLocateTargetSetting("UseJ5Gripper", 0);
				robotVisionCalibrationService.SetLocateTargetSetting("WristAxisIdx", projectProperties.WristAxis);
				robotVisionCalibrationService.SetLocateTargetSetting("DualStereoOrientation", (int)projectProperties.DualStereoOrientation);

				// Send request
				robotVisionCalibrationService.LocateTarget(robotNumber, onUpdate);

				// wait for complete
				while (robotVisionCalibrationService.IsRunning) System.Threading.Thread.Sleep(100);
				// Errors raised during the run are rethrown on this thread, wrapped in an
				// AggregateException.
				if (exception != null) throw new AggregateException(exception);

				// Update the property
				if (updatedLocation != null)
				{
					properties.FramePosition = updatedLocation;
				}
			}
			finally
			{
				// disconnect
				robotVisionCalibrationService.ErrorDetected -= onError;
				// Disconnect runs after unsubscribing so no late error is recorded into this run.
				robotVisionCalibrationService.Disconnect();
			}
		}

		#endregion
	}
}
