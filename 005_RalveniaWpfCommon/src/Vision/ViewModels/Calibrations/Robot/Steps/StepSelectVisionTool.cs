using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
	/// <summary>
	/// Step in a Robot calibration supporting selecting a Vision Tool for calibration.
	/// </summary>
	internal class StepSelectVisionTool : StepBase
	{
		private readonly RobotToCameraCalibrationSettings calibrationSettings;

		/// <summary>
		/// Creates a <see cref="StepSelectVisionTool"/>.
		/// </summary>
		/// <param name="languageService">The <see cref="ILanguageService"/> to use.</param>
		/// <param name="logService">The <see cref="ILogService"/> to use.</param>
		/// <param name="calibrationSettings">The <see cref="RobotToCameraCalibrationSettings"/> to use.</param>
		public StepSelectVisionTool(ILanguageService languageService, ILogService logService, RobotToCameraCalibrationSettings calibrationSettings)
			: base(languageService, logService, "StepSelectVisionToolTemplate")
		{
			this.calibrationSettings = calibrationSettings;

			IsPreviousAvailable = true;

			Title = Translate("PV_Step_SelectVisionTool_Title");
			Instructions = Translate("PV_Step_SelectVisionTool_Instructions");
			Details = Translate("PV_Step_SelectVisionTool_Details");

			// The handler is removed in Dispose, because the settings object is shared with the
			// other steps and outlives this one.
			this.calibrationSettings.PropertyChanged += CalibrationSettings_PropertyChanged;
		}

		private void CalibrationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the two properties that decide Next are watched. Other settings changes do not
			// re-evaluate the step.
			if (e.PropertyName == nameof(RobotToCameraCalibrationSettings.VisionTool) || e.PropertyName == nameof(RobotToCameraCalibrationSettings.VisionProcess))
			{
				BeginInvoke(() => { UpdateStates(); });
			}
		}

		private void UpdateStates()
		{
			// Both a tool and a process must be chosen. Either one being null keeps the user on
			// this step.
			IsNextAvailable = calibrationSettings.VisionTool != null && calibrationSettings.VisionProcess != null;
		}

		/// <inheritdoc/>
		protected override void OnSelected()
		{
			// This re-evaluates on entry, because a selection made before the step was shown
			// raised no event that this step saw.
			UpdateStates();
			base.OnSelected();
		}

		/// <inheritdoc/>
		protected override void Dispose(bool disposing)
		{
			calibrationSettings.PropertyChanged -= CalibrationSettings_PropertyChanged;

			base.Dispose(disposing);
		}
	}
}
