/*
 * Defines the final wizard step, which only sets its translated texts and enables both Previous
 * and Next. It watches no calibration state, so this class never changes those flags after
 * construction.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
  internal class StepComplete : StepBase
  {
    #region Constructors

    public StepComplete(ILanguageService languageService, ILogService logService)
      : base(languageService, logService, "StepCompleteTemplate")
    {
      IsPreviousAvailable = true;
      IsNextAvailable = true;

      Title = Translate("PV_Step_Complete_Title");
      TableOfContentsTitle = Translate("PV_Step_Complete_TableOfContents_Title");
      Instructions = Translate("PV_Step_Complete_Instructions");
      Details = Translate("PV_Step_Complete_Details");
    }

    #endregion
  }
}
