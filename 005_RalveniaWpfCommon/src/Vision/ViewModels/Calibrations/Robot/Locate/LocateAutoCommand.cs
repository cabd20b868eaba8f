/*
 * Runs the robot's automatic target locate as a background command and stores the result in the
 * shared LocateCalibrationSettings. OnExecute sends each locate parameter to the robot service by
 * name. It then starts LocateTarget with a callback that captures the returned location, and waits
 * by polling the robot's IsRunning flag. Only a non-null captured location overwrites
 * VisionTargetPosition, which also marks the position as defined for the wizard step waiting on
 * it.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Threading;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Locate
{
	internal class LocateAutoCommand : BackgroundCommandBase
	{
		private readonly ILanguageService languageService;
		private readonly IVisionEngineClientService communicationService;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly LocateCalibrationSettings settings;

		public LocateAutoCommand(
			ILogService logService,
			ILanguageService languageService,
			IVisionEngineClientService communicationService,
			IRobotVisionCalibrationService robotCommService,
			LocateCalibrationSettings settings
			)
			: base(logService)
		{
			this.languageService = languageService;
			this.communicationService = communicationService;
			this.robotCommService = robotCommService;
			this.settings = settings;
		}

		/// <inheritdoc/>
		protected override bool OnCanExecute()
		{
			// Needs both the vision engine and robot connections, and refuses a second run while
			// one is in progress.
			return communicationService.IsConnected && robotCommService.IsConnected && !IsRunning;
		}

		/// <inheritdoc/>
		protected override void OnExecute()
		{
			GplLocation updatedLocation = null;
			Action<GplLocation> updateMethod = (GplLocation l)=>{updatedLocation = l;};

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

			// Sent as 0 on every run; it is not taken from the settings.
			robotCommService.SetLocateTargetSetting("UseJ5Gripper", 0);

			robotCommService.LocateTarget(settings.RobotNumber, updateMethod);

			// Polls every 100 ms until the robot service stops reporting IsRunning; with no
			// timeout, a robot that stays running keeps this command busy.
			while (robotCommService.IsRunning) { Thread.Sleep(100); }

			// If the callback never supplied a location, the previous VisionTargetPosition is
			// kept.
			if (updatedLocation != null)
			{
				settings.VisionTargetPosition = updatedLocation;
			}
		}
	}
}
