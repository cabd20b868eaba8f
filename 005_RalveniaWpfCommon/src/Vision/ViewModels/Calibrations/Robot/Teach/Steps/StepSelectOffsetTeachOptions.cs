/*
 * Wizard step where teach or test mode is chosen. It only sets its texts and enables Back and
 * Next. The owning view model swaps the steps that follow whenever the IsTeach setting changes.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    internal class StepSelectOffsetTeachOptions : Robot.Steps.StepBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepSelectOffsetTeachOptions(ILanguageService languageService,
                               ILogService logService)
            : base(languageService, logService, "StepSelectOffsetTeachOptionsTemplate")
        {
            this.IsPreviousAvailable = true;
            // Next stays enabled, so the current mode is kept even if the user changes nothing.
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_StepSelectOffsetTeachOptions_Title");
            this.TableOfContentsTitle = Translate("PV_Step_StepSelectOffsetTeachOptions_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_StepSelectOffsetTeachOptions_Instructions");
            this.Details = Translate("PV_Step_StepSelectOffsetTeachOptions_Details");
        }

        #endregion
    }
}
