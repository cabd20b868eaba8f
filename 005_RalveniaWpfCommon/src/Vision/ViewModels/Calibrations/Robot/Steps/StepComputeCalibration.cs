/*
 * Defines the step in which the robot-to-camera calibration is computed, where Next stays disabled
 * until the shared calibration data reports a valid calibration. The flag is re-read when the step
 * is selected and whenever the data raises a change for IsCalibrationValid, with that update
 * deferred through BeginInvoke.
 */
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.ComponentModel;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
  internal class StepComputeCalibration : StepBase
  {
    #region Fields

    private readonly RobotToCameraCalibrationData calibrationData;

    #endregion

    #region Constructors

    public StepComputeCalibration(ILanguageService languageService, ILogService logService,
      RobotToCameraCalibrationData calibrationData)
      : base(languageService, logService, "StepComputeCalibrationTemplate")
    {
      // The handler added below keeps this step referenced by the data object until Dispose
      // removes it.
      this.calibrationData = calibrationData;

      IsPreviousAvailable = true;

      Title = Translate("PV_Step_ComputeCalibration_Title");
      TableOfContentsTitle = Translate("PV_Step_ComputeCalibration_TableOfContents_Title");
      Instructions = Translate("PV_Step_ComputeCalibration_Instructions");
      Details = Translate("PV_Step_ComputeCalibration_Details");

      this.calibrationData.PropertyChanged += CalibrationData_PropertyChanged;
    }

    #endregion

    #region Methods

    private void CalibrationData_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Changes to other properties are ignored, since only IsCalibrationValid affects Next.
      if (e.PropertyName == nameof(RobotToCameraCalibrationData.IsCalibrationValid))
      {
        BeginInvoke(() =>
        {
          UpdateStates();
        });
      }
    }

    private void UpdateStates()
    {
      IsNextAvailable = calibrationData.IsCalibrationValid;
    }

    protected override void Dispose(bool disposing)
    {
      calibrationData.PropertyChanged -= CalibrationData_PropertyChanged;

      base.Dispose(disposing);
    }

    protected override void OnSelected()
    {
      // Refreshes Next on entry instead of relying on a change event having fired.
      UpdateStates();

      base.OnSelected();
    }

    #endregion
  }
}
