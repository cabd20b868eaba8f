/*
 * Enables Next only when the robot's reported location matches the taught picture position. While
 * the step is selected, a background monitor asks the robot service for the current location,
 * skipping the request while the robot is running. Each reply is queued onto the dispatcher and
 * compared with PicturePosition. A change to PicturePosition triggers the same check at once, and
 * a null or undefined position disables Next.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
	/// <summary>
	/// Step in a Robot calibration supporting the teach of a picture position.
	/// </summary>
	internal class StepTeachPicturePosition : StepBase
	{
		private readonly Ralvenia.Common.Core.Util.BackgroundMonitor backgroundMonitor;
		private readonly IRobotVisionCalibrationService robotCommService;
		private readonly RobotToCameraCalibrationSettings calibrationSettings;

		/// <summary>
		/// Creates a <see cref="StepTeachPicturePosition"/>.
		/// </summary>
		/// <param name="languageService">The <see cref="ILanguageService"/> to use.</param>
		/// <param name="logService">The <see cref="ILogService"/> to use.</param>
		/// <param name="robotCommService">The <see cref="IRobotVisionCalibrationService"/> to use.</param>
		/// <param name="calibrationSettings">The <see cref="RobotToCameraCalibrationSettings"/> to use.</param>
		public StepTeachPicturePosition(
			ILanguageService languageService,
			ILogService logService,
			IRobotVisionCalibrationService robotCommService,
			RobotToCameraCalibrationSettings calibrationSettings
			)
			: base(languageService, logService, "StepTeachPicturePositionTemplate")
		{
			this.robotCommService = robotCommService;
			this.calibrationSettings = calibrationSettings;

			Title = Translate("PV_Step_TeachPicturePosition_Title");
			TableOfContentsTitle = Translate("PV_Step_TeachPicturePosition_TableOfContents_Title");
			Instructions = Translate("PV_Step_TeachPicturePosition_Instructions");
			Details = Translate("PV_Step_TeachPicturePosition_Details");

			IsPreviousAvailable = true;

			// Created here but started and stopped only by OnSelected and OnUnselected, so the
			// robot is polled only while this step is shown.
			backgroundMonitor = new Ralvenia.Common.Core.Util.BackgroundMonitor(logService, BackgroundMonitor);

			this.calibrationSettings.PropertyChanged += CalibrationSettings_PropertyChanged;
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

		private void BackgroundMonitor()
		{
			// No location request is issued while the robot service is busy, so the check waits
			// until the running operation ends.
			if (!robotCommService.IsRunning)
			{
				robotCommService.GetRobotLocation(calibrationSettings.RobotNumber, CheckCurrentLocation);
			}
		}

		private void CheckCurrentLocation(GplLocation location, Ralvenia.Common.Core.Util.GplTransform tool)
		{
			// The comparison and the IsNextAvailable update are queued through BeginInvoke rather
			// than run on the callback's thread.
			BeginInvoke(() => { CheckCurrentLocationInternal(location); });
		}

		private void CheckCurrentLocationInternal(GplLocation location)
		{
			UpdateStates(location);
		}

		private void CalibrationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(RobotToCameraCalibrationSettings.PicturePosition))
			{
				// Passes PicturePosition itself as the location, so right after a new position is
				// taught, Next reflects that position compared with itself rather than a robot
				// reading. The next monitor reply replaces that result.
				BeginInvoke(() => { CheckCurrentLocationInternal(calibrationSettings.PicturePosition); });
			}
		}

		private void UpdateStates(GplLocation location)
		{
			// A null PicturePosition counts as undefined through the null-conditional and ??
			// false.
			if (!(calibrationSettings.PicturePosition?.IsDefined ?? false))
			{
				IsNextAvailable = false;
				return;
			}

			var equal = GplLocation.IsEqual(location, calibrationSettings.PicturePosition);
			IsNextAvailable = equal;
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			calibrationSettings.PropertyChanged -= CalibrationSettings_PropertyChanged;

			base.Dispose(disposing);
		}
	}
}
