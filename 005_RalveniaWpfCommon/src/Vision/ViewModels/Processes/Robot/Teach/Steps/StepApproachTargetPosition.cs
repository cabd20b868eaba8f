/*
 * Instruction-only step that both the teach and the test tails share. Both navigation buttons are
 * enabled in the constructor. Nothing in this step changes them afterwards.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepApproachTargetPosition : StepBase
    {
        public StepApproachTargetPosition(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepApproachTargetPositionTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("PV_Step_ApproachTargetPosition_Title");
            TableOfContentsTitle = Translate("PV_Step_ApproachTargetPosition_TableOfContents_Title");
            Instructions = Translate("PV_Step_ApproachTargetPosition_Instructions");
            Details = Translate("PV_Step_ApproachTargetPosition_Details");
        }
    }
}
