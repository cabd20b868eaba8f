/*
 * Wizard step for moving the robot to the taught target. It only sets its page texts and enables
 * Back and Next, while the move itself is run by commands on the owning view model.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Teach.Steps
{
    internal class StepMoveToTargetPosition : Robot.Steps.StepBase
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public StepMoveToTargetPosition(ILanguageService languageService,
                                  ILogService logService)
            : base(languageService, logService, "StepMoveToTargetPositionTemplate")
        {
            this.IsPreviousAvailable = true;
            // Next does not wait for any move to finish, because nothing here tracks the move.
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_MoveToTargetPosition_Title");
            this.TableOfContentsTitle = Translate("PV_Step_MoveToTargetPosition_TableOfContents_Title");
            this.Instructions = Translate("PV_Step_MoveToTargetPosition_Instructions");
            this.Details = Translate("PV_Step_MoveToTargetPosition_Details");
        }

        #endregion
    }
}
