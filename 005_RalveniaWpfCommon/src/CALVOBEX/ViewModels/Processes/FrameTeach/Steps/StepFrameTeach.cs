/*
 * Defines the single wizard step of the three-point frame teach, with a named view template,
 * navigation flags and translated texts looked up by resource key.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.FrameTeach.Steps
{
    class StepFrameTeach : StepBase
    {
        public StepFrameTeach(ILanguageService languageService, ILogService logService) : 
            base(languageService, logService, "StepFrameTeachTemplate")
        {
            // No step precedes this one, so Previous stays off; the frame-teach view model then
            // turns Next off until the process reports completion.
            IsPreviousAvailable = false;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_StepFrameTeach_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_StepFrameTeach_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_StepFrameTeach_Instructions");
            Details = Translate("CALVOBEX_Step_StepFrameTeach_Details");
        }
    }
}
