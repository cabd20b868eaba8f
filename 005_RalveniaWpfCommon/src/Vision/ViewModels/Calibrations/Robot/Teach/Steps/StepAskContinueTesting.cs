/*
 * Wizard step that asks whether to keep testing. It only sets its page texts and enables Back and
 * Next. The owning view model reads the answer from Settings.ContinueTesting to choose the next
 * step.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    internal class StepAskContinueTesting : Robot.Steps.StepBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepAskContinueTesting(ILanguageService languageService,
                                      ILogService logService)
            : base(languageService, logService, "StepAskContinueTestingTemplate")
        {
            this.IsPreviousAvailable = true;
            // Next is always enabled, so the step never waits for an answer before moving on.
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_StepAskContinueTesting_Title");
            this.TableOfContentsTitle = Translate("PV_Step_StepAskContinueTesting_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_StepAskContinueTesting_Instructions");
            this.Details = Translate("PV_Step_StepAskContinueTesting_Details");
        }

        #endregion
    }
}
