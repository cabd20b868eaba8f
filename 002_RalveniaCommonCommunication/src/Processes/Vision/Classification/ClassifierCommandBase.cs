#region

using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

#endregion

namespace Ralvenia.Common.Communication.Processes.Vision.Classification
{
	/// <summary>
	///   Base class for the classifier training tasks.  These tasks use a vision
	///   engine vision application to run a vision process by using the vision engine trigger
	///   method.  This uses the Robot's vision calibration interface to run the process.  This
	///   interface internally uses the robot comm interface to communicate with the vision
	///   guided robot.
	///
	///   The communication services for both the vision engine and robot are injected at
	///   construction.
	/// </summary>
	public abstract class ClassifierCommandBase : BackgroundCommandBase
	{
		#region Fields

		/// <summary>
		/// Kept so that OnCanExecute can check both connections; the robot service also carries
		/// every classifier setting and command.
		/// </summary>
		private readonly IVisionEngineClientService communicationService;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly ClassifierTrainSettings settings;

		#endregion

		#region Constructors

		/// <summary>
		/// Settings is shared with the derived commands, which read and write the same object, so
		/// changes made during a run are seen by the caller.
		/// </summary>
		public ClassifierCommandBase(ILogService logService,
									 IVisionEngineClientService communicationService,
									 IRobotVisionCalibrationService robotCommService,
									 ClassifierTrainSettings settings)
			: base(logService)
		{
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;
			this.settings = settings;
		}

		#endregion

		/// <summary>
		/// Runs only when both services are connected and neither the robot nor this command is
		/// already running, so two training tasks never overlap on the robot.
		/// </summary>
		protected override bool OnCanExecute()
			=> communicationService.IsConnected && robotCommService.IsConnected && !robotCommService.IsRunning && !IsRunning;

		/// <summary>
		///   Initialize the settings for all vision training tasks.
		/// </summary>
		protected void InitializeSettings()
		{
			// Every value is pushed on each run, not only changed ones, so the robot never keeps a
			// value from an earlier session.
			robotCommService.SetClassifierSetting("RobotNumber", settings.RobotNumber);
			robotCommService.SetClassifierSetting("PictureLocation", settings.PicturePosition);
			// PictureDwell is an int in the settings but is sent as a double, matching the other
			// numeric model values.
			robotCommService.SetClassifierSetting<double>("PictureDwell", settings.PictureDwell);
			robotCommService.SetClassifierSetting("ProcessName", settings.VisionProcess.ProcessName);
			robotCommService.SetClassifierSetting("ToolName", settings.VisionTool.InstanceName);
			robotCommService.SetClassifierSetting("IsPositive", settings.IsPositiveSample ? 1 : 0);
			// Training always writes to the "@Edit" model; the real model is replaced only after a
			// successful solve.
			robotCommService.SetClassifierSetting("ModelName", "@Edit");
			robotCommService.SetClassifierSetting("SamplePointCount", settings.SamplePointCount);
			robotCommService.SetClassifierSetting("XMoveRange", settings.XMoveRange);
			robotCommService.SetClassifierSetting("YMoveRange", settings.YMoveRange);
			robotCommService.SetClassifierSetting("ZMoveRange", settings.ZMoveRange);
			robotCommService.SetClassifierSetting("YawMoveRange", settings.YawMoveRange);

			// Copy the model settings to the edit model and then from the UI controls to the edit model
			robotCommService.SetClassifierSetting<double>("CameraNumber", settings.ModelInformation.CameraNumber);
			robotCommService.SetClassifierSetting<double>("RoiX", settings.ModelInformation.RoiX);
			robotCommService.SetClassifierSetting<double>("RoiY", settings.ModelInformation.RoiY);
			robotCommService.SetClassifierSetting<double>("RoiWidth", settings.ModelInformation.RoiWidth);
			robotCommService.SetClassifierSetting<double>("RoiHeight", settings.ModelInformation.RoiHeight);
			robotCommService.SetClassifierSetting<double>("ImageScalePercent", settings.ModelInformation.ImageScalePercent);
			// ContextPercent is the one model value sent as an int; changing its type changes what
			// the robot receives.
			robotCommService.SetClassifierSetting<int>("ContextPercent", settings.ModelInformation.ContextPercent);
			robotCommService.SetClassifierSetting("UseColor", settings.ModelInformation.UseColor ? 1 : 0);
			robotCommService.SetClassifierSetting("UsePCA", settings.ModelInformation.UsePCA ? 1 : 0);
			robotCommService.SetClassifierSetting("UseSift", settings.ModelInformation.UseSift ? 1 : 0);
		}
	}
}
