/*
 * Plain instruction step that opens the test tail. Both navigation buttons are enabled in the
 * constructor and nothing here changes them.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepMoveToTargetPosition : StepBase
    {
        public StepMoveToTargetPosition(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepMoveToTargetPositionTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("PV_Step_MoveToTargetPosition_Title");
            TableOfContentsTitle = Translate("PV_Step_MoveToTargetPosition_TableOfContents_Title");
            Instructions = Translate("PV_Step_MoveToTargetPosition_Instructions");
            Details = Translate("PV_Step_MoveToTargetPosition_Details");
        }
    }
}
