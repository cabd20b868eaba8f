/*
 * Instruction step that ends both the teach and the test tails. Both buttons are enabled, and its
 * details text uses an offset-teach-specific key.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Teach.Steps
{
    class StepOffsetTeachComplete : StepBase
    {
        public StepOffsetTeachComplete(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepOffsetTeachCompleteTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("PV_Step_Complete_Title");
            TableOfContentsTitle = Translate("PV_Step_Complete_TableOfContents_Title");
            Instructions = Translate("PV_Step_Complete_Instructions");
            Details = Translate("PV_Step_Complete_OffsetTeach");
        }
    }
}
