/*
 * Defines the step that runs the automatic stereoscopic calibration through a shared command
 * object. Next needs a finished, successful run, and Previous is blocked while the command runs.
 * Both flags are recomputed, via BeginInvoke, whenever the command reports IsRunning or
 * IsCalibrated changing. Nothing is recomputed at construction, so Next starts false and Previous
 * true until the first such event.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic.Steps
{
  internal class StepAutomaticStereoscopicCalibration : StepBase
  {
    #region Fields

    private readonly StereoscopicCalibrationAutoCommand calibrateCommand;

    #endregion

    #region Constructors

    public StepAutomaticStereoscopicCalibration(ILanguageService languageService, ILogService logService,
			StereoscopicCalibrationAutoCommand calibrateCommand)
      : base(languageService, logService, "StepAutomaticStereoscopicCalibrationTemplate")
    {
      this.calibrateCommand = calibrateCommand;

      IsPreviousAvailable = true;

      Title = Translate("PV_Step_StereoscopicCalibration_Title");
      TableOfContentsTitle = Translate("PV_Step_StereoscopicCalibration_TableOfContents_Title");
      Instructions = Translate("PV_Step_StereoscopicCalibration_Instructions"); 
      Details = Translate("PV_Step_StereoscopicCalibration_Details");

      this.calibrateCommand.PropertyChanged += CalibrateCommand_PropertyChanged;
    }

    #endregion

    #region Methods

    private void CalibrateCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(StereoscopicCalibrationAutoCommand.IsRunning) ||
          e.PropertyName == nameof(StereoscopicCalibrationAutoCommand.IsCalibrated))
      {
        BeginInvoke(() =>
        {
          UpdateStates();
        });
      }
    }

    private void UpdateStates()
    {
      // A run in progress blocks Next even if IsCalibrated is still true from an earlier run.
      IsNextAvailable = !calibrateCommand.IsRunning && calibrateCommand.IsCalibrated;
      IsPreviousAvailable = !calibrateCommand.IsRunning;
    }

    protected override void Dispose(bool disposing)
    {
      // Disposing the step sets the command's abort flag before the handler is removed, after
      // which the command no longer updates this step.
      calibrateCommand.AbortCalibration = true;
      calibrateCommand.PropertyChanged -= CalibrateCommand_PropertyChanged;

			base.Dispose(disposing);
    }

    #endregion
  }
}
