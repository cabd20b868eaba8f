/*
 * Defines the final pallet teach step, which shows translated completion texts with its own view
 * template and allows moving either way.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach.Steps
{
    class StepPalletComplete : StepBase
    {
        public StepPalletComplete(ILanguageService languageService, ILogService logService) :
            base(languageService, logService, "StepPalletCompleteTemplate")
        {
            // Going back from here lets the user re-teach a point, and Next from here makes the
            // view model commit the results.
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_StepPalletComplete_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_StepPalletComplete_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_StepPalletComplete_Instructions");
            Details = Translate("CALVOBEX_Step_StepPalletComplete_Details");
        }
    }
}
