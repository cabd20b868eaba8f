/*
 * Defines the classifier wizard step for choosing options; it only sets the
 * StepSelectClassifierOptionsTemplate view name, translated texts and both navigation directions.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Classifier.Steps
{
    /// <summary>
    /// Select the classifier options
    /// </summary>
    internal class StepSelectClassifierOptions : StepBase
    {
        public StepSelectClassifierOptions(ILanguageService languageService, ILogService logService) : base(languageService, logService, "StepSelectClassifierOptionsTemplate")
        {
            // No handlers are attached, so both flags stay on for the life of the step.
            IsPreviousAvailable = true;
            IsNextAvailable = true;
            Title = Translate("PV_Step_StepSelectClassifierOptions_Title");
            TableOfContentsTitle = Translate("PV_Step_StepSelectClassifierOptions_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepSelectClassifierOptions_Instructions");
            Details = Translate("PV_Step_StepSelectClassifierOptions_Details");
        }
    }
}
