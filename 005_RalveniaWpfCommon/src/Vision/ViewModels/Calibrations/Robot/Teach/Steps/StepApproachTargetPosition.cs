/*
 * Wizard step with no logic of its own that shows the approach-target-position page with both Back
 * and Next enabled.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    internal class StepApproachTargetPosition : Robot.Steps.StepBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepApproachTargetPosition(ILanguageService languageService,
                                  ILogService logService)
            : base(languageService, logService, "StepApproachTargetPositionTemplate")
        {
            // Both navigation flags are set once here and never changed by this class, so the step
            // never blocks moving on.
            this.IsPreviousAvailable = true;
            this.IsNextAvailable = true;

            // Texts are translated once, at construction.
            this.Title = Translate("PV_Step_ApproachTargetPosition_Title");
            this.TableOfContentsTitle = Translate("PV_Step_ApproachTargetPosition_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_ApproachTargetPosition_Instructions");
            this.Details = Translate("PV_Step_ApproachTargetPosition_Details");
        }

        #endregion
    }
}
