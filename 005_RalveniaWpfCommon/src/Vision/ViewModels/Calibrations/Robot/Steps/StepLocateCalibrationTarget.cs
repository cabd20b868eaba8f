/*
 * Defines a step where the user teaches where the camera sees the calibration target, either as
 * one unnumbered step or as the numbered entry for one calibration point. Entering the step clears
 * the current taught vision position, so Next stays disabled until a new position arrives through
 * the settings' change event. Leaving a numbered step copies that position into the calibration
 * data at the point's zero-based slot.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
  internal class StepLocateCalibrationTarget : StepBase
  {
    #region Fields

    private readonly RobotToCameraCalibrationSettings calibrationSettings;
    private readonly RobotToCameraCalibrationData calibrationData;

    /// <summary>
    /// One-based point number, where zero or below (the default -1) marks the unnumbered variant,
    /// which never stores a point.
    /// </summary>
    private readonly int stepIndex;

    #endregion

    #region Constructors

    public StepLocateCalibrationTarget(ILanguageService languageService, ILogService logService,
      RobotToCameraCalibrationSettings calibrationSettings,
      RobotToCameraCalibrationData calibrationData, bool placeInCenter, int stepIndex = -1)
      : base(languageService, logService, "StepLocateCalibrationTargetTemplate")
    {
      this.calibrationSettings = calibrationSettings;
      this.calibrationData = calibrationData;
      IsPreviousAvailable = true;

			this.stepIndex = stepIndex;

			// For example, stepIndex 3 formats both titles with 3 and uses the step texts, while
			// stepIndex -1 uses the plain texts; placeInCenter only picks the Details text in that
			// branch.
			if (stepIndex <= 0)
			{
				Title = Translate("PV_Step_LocateCalibrationTarget_Title");
				TableOfContentsTitle = Translate("PV_Step_LocateCalibrationTarget_TableOfContents_Title");
				Instructions = Translate("PV_Step_LocateCalibrationTarget_Instructions");

				if (placeInCenter)
				{
					Details = Translate("PV_Step_LocateCalibrationTarget_DetailsCenter");
				}
				else
				{
					Details = Translate("PV_Step_LocateCalibrationTarget_Details");
				}
			}
			else
			{
				Title = string.Format(Translate("PV_Step_LocateCalibrationTarget_TableOfContents_TitleStep"), stepIndex);
				TableOfContentsTitle = string.Format(Translate("PV_Step_LocateCalibrationTarget_TableOfContents_TitleStep"), stepIndex);
				Instructions = Translate("PV_Step_LocateCalibrationTarget_InstructionsStep");
				Details = Translate("PV_Step_LocateCalibrationTarget_DetailsStep");
			}

			this.calibrationSettings.PropertyChanged += CalibrationSettings_PropertyChanged;
    }

    #endregion

    #region Methods

    private void CalibrationSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(RobotToCameraCalibrationSettings.CurrentTaughtVisionPosition))
      {
        BeginInvoke(() =>
        {
          UpdateStates();
        });
      }
    }

    private void UpdateStates()
    {
      IsNextAvailable = calibrationSettings.CurrentTaughtVisionPosition != null;
    }

    protected override void Dispose(bool disposing)
    {
      calibrationSettings.PropertyChanged -= CalibrationSettings_PropertyChanged;

      base.Dispose(disposing);
    }

    protected override void OnSelected()
    {
      // Clearing first means a position taught for an earlier step cannot enable Next here.
      calibrationSettings.CurrentTaughtVisionPosition = null;

      base.OnSelected();
    }

    protected override void OnUnselected()
    {
      // Stores only for indices 1 through NumberOfPoints and only when a position has been taught,
      // so stepIndex 1 writes slot 0. This runs on every Unselect call.
      if ((stepIndex >= 1 ) && (stepIndex <= calibrationData.NumberOfPoints) && (calibrationSettings.CurrentTaughtVisionPosition != null))
      {
        GplLocation location = calibrationSettings.CurrentTaughtVisionPosition;
        calibrationData.SetVisionLocation(stepIndex - 1, location.X, location.Y, location.Z);
      }

      base.OnUnselected();
    }

    #endregion
  }
}
