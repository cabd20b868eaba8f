using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
	/// <summary>
	/// Step in a Robot calibration supporting moving the robot to the correct picture position.
	/// </summary>
	internal class StepMovePicturePosition : StepBase
	{
		private readonly Ralvenia.Common.Core.Util.BackgroundMonitor backgroundMonitor;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly RobotToCameraCalibrationSettings calibrationSettings;

		/// <summary>
		/// Creates a <see cref="StepMovePicturePosition"/>.
		/// </summary>
		/// <param name="languageService">The <see cref="ILanguageService"/> to use.</param>
		/// <param name="logService">The <see cref="ILogService"/> to use.</param>
		/// <param name="robotCommService">The <see cref="IRobotVisionCalibrationService"/> to use.</param>
		/// <param name="calibrationSettings">The <see cref="RobotToCameraCalibrationSettings"/> to use.</param>
		/// <param name="forLocatingTargetAfterAlignment">Whether moving to the picture position has purpose for locating a target after alignment.</param>
		public StepMovePicturePosition(
			ILanguageService languageService,
			ILogService logService,
			IRobotVisionCalibrationService robotCommService,
			RobotToCameraCalibrationSettings calibrationSettings,
			bool forLocatingTargetAfterAlignment
			)
			: base(languageService, logService, "StepMovePicturePositionTemplate")
		{
			this.robotCommService = robotCommService;
			this.calibrationSettings = calibrationSettings;

			IsPreviousAvailable = true;

			Title = Translate("PV_Step_MovePicturePosition_Title");
			TableOfContentsTitle = Translate("PV_Step_MovePicturePosition_TableOfContents_Title");
			Instructions = Translate("PV_Step_MovePicturePosition_Instructions");

			if (forLocatingTargetAfterAlignment)
			{
				Details = Translate("PV_Step_MovePicturePosition_Details_TargetAfterAlignment");
			}
			else
			{
				Details = Translate("PV_Step_MovePicturePosition_Details");
			}

			// The monitor is created here but only runs between OnSelected and OnUnselected. This
			// keeps robot polling limited to when this step is shown.
			backgroundMonitor = new Ralvenia.Common.Core.Util.BackgroundMonitor(logService, BackgroundMonitor);
		}

		/// <inheritdoc/>
		protected override void OnSelected()
		{
			backgroundMonitor.Start();

			base.OnSelected();
		}

		/// <inheritdoc/>
		protected override void OnUnselected()
		{
			backgroundMonitor.Stop();

			base.OnUnselected();
		}

		/// <summary>
		/// Runs repeatedly while the step is selected. It skips a poll while the robot service
		/// reports IsRunning, so a location request never overlaps a running robot operation.
		/// </summary>
		private void BackgroundMonitor()
		{
			if (!robotCommService.IsRunning)
			{
				robotCommService.GetRobotLocation(calibrationSettings.RobotNumber, UpdateLocation);
			}
		}

		/// <summary>
		/// This callback comes from the robot service and may not arrive on the thread that owns
		/// the step. The state change is passed through BeginInvoke instead of being applied here.
		/// </summary>
		private void UpdateLocation(GplLocation location, Ralvenia.Common.Core.Util.GplTransform tool)
		{
			BeginInvoke(() => { UpdateLocationInternal(location); });
		}

		private void UpdateLocationInternal(GplLocation location)
		{
			// The latest location is stored even when it differs from the picture position. Later
			// steps read it as the robot's current taught position.
			calibrationSettings.CurrentTaughtRobotPosition = location;
			// Next is enabled only while the reported location equals the picture position. Moving
			// the robot away after arriving disables Next again on the next poll.
			IsNextAvailable = GplLocation.IsEqual(location, calibrationSettings.PicturePosition);
		}
	}
}
