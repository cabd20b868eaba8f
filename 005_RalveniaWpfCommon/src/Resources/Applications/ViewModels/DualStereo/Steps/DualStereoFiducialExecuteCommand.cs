using System;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.DualStereo;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps
{
	/// <summary>
	/// Command that executes the aruco tool on the vision engine
	/// </summary>
	public class DualStereoFiducialExecuteCommand : BackgroundCommandBase
	{
		#region Properties

		/// <summary>
		/// Gets the VisionEngineComm client service
		/// </summary>
		private readonly IVisionEngineClientService visionEngineClientService;

		/// <summary>
		/// Gets the dual stereo properties
		/// </summary>
		private readonly DualStereoProperties properties;

		/// <summary>
		/// Gets the process name to use
		/// </summary>
		private readonly Func<string> processFunction;

		/// <summary>
		/// Gets the tools name to use
		/// </summary>
		private readonly Func<string> toolFunction;

		/// <summary>
		/// Gets the vision project helper
		/// </summary>
		private readonly VisionProjectClientHelper visionProjectClientHelper;

		#endregion

		#region Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="DualStereoFiducialExecuteCommand"/> class.
		/// </summary>
		/// <param name="logService">The logging service</param>
		/// <param name="visionEngineClientService">The client communication service</param>
		/// <param name="properties">The vision properties.</param>
		/// <param name="processFunction">The process function.</param>
		/// <param name="toolFunction">The tool function.</param>
		public DualStereoFiducialExecuteCommand(ILogService logService, IVisionEngineClientService visionEngineClientService, DualStereoProperties properties, Func<string> processFunction, Func<string> toolFunction)
			: base(logService)
		{
			this.visionEngineClientService = visionEngineClientService;
			this.properties = properties;
			this.processFunction = processFunction;
			this.toolFunction = toolFunction;
			this.visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
		}

		/// <summary>
		/// Determines whether this instance can execute.
		/// </summary>
		/// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
		protected override bool OnCanExecute()
		{
			// Also blocks while this command itself is running, so a second run cannot overlap the
			// first.
			return visionEngineClientService.IsConnected && !visionEngineClientService.IsRunning && !IsRunning;
		}

		/// <summary>
		/// Perform the task.
		/// </summary>
		protected override void OnExecute()
		{
			var processName = processFunction();
			var toolName = toolFunction();
			var projectProperties = properties.VisionProperties;

			// The dictionary is pushed to the tool before each run so detection uses the currently
			// configured fiducial type.
			visionProjectClientHelper.SetToolProperty(toolName, "dictionaryconfiguration", projectProperties.FiducialType.ToString());
			// Only starts the process; detection results arrive later through the client's
			// ResultsDetected event.
			visionEngineClientService.RunVisionProcess(processName);
		}

		#endregion
	}
}
