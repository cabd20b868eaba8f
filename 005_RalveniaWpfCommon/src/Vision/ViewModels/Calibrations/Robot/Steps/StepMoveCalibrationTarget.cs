/*
 * Defines the step where the user moves the calibration target and teaches a position. It works
 * like the unnumbered locate step but stores nothing. Entering clears the current taught vision
 * position, and Next turns on once a change event for that property finds a non-null value,
 * applied through BeginInvoke.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
  internal class StepMoveCalibrationTarget : StepBase
  {
    #region Fields

    private readonly RobotToCameraCalibrationSettings calibrationSettings;

    #endregion

    #region Constructors

    public StepMoveCalibrationTarget(ILanguageService languageService, ILogService logService,
      RobotToCameraCalibrationSettings calibrationSettings)
      : base(languageService, logService, "StepMoveCalibrationTargetTemplate")
    {
      // The settings object raises the change events this step listens to, and Dispose removes the
      // handler so the settings stop calling into a disposed step.
      this.calibrationSettings = calibrationSettings;

      IsPreviousAvailable = true;

      Title = Translate("PV_Step_MoveCalibrationTarget_Title");
      TableOfContentsTitle = Translate("PV_Step_MoveCalibrationTarget_TableOfContents_Title");
      Instructions = Translate("PV_Step_MoveCalibrationTarget_Instructions");
      Details = Translate("PV_Step_MoveCalibrationTarget_Details");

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
      // Forces a fresh teach each time the step is entered.
      calibrationSettings.CurrentTaughtVisionPosition = null;

      base.OnSelected();
    }

    #endregion
  }
}
