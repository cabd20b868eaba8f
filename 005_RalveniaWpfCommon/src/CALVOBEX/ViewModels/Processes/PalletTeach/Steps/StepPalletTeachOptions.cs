/*
 * Defines the first pallet teach step, which shows the translated option texts with its own view
 * template; Previous is off and Next is on, since nothing precedes it.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Processes.PalletTeach.Steps
{
    class StepPalletTeachOptions : StepBase
    {
        public StepPalletTeachOptions(ILanguageService languageService, ILogService logService) :
            base(languageService, logService, "StepPalletTeachOptionsTemplate")
        {
            IsPreviousAvailable = false;
            IsNextAvailable = true;

            Title = Translate("CALVOBEX_Step_StepPalletTeachOptions_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_StepPalletTeachOptions_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_StepPalletTeachOptions_Instructions");
            Details = Translate("CALVOBEX_Step_StepPalletTeachOptions_Details");
        }
    }
}
