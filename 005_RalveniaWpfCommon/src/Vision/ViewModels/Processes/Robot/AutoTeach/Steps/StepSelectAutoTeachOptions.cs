using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.AutoTeach.Steps
{
    /// <summary>
    /// Represents the “select AutoTeach options” step in an AutoTeach process
    /// </summary>
    internal class StepSelectAutoTeachOptions : StepBase
    {
        /// <summary>
        /// Initialize an instance of the <see cref="StepSelectAutoTeachOptions"/> class
        /// </summary>
        /// <param name="languageService">Language translation service</param>
        /// <param name="logService">Logging service</param>
        public StepSelectAutoTeachOptions(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "StepSelectAutoTeachOptionsTemplate")
        {
            // Both navigation buttons stay enabled because choosing options has no required input
            // that could block moving forward or back.
            IsPreviousAvailable = true;
            IsNextAvailable = true;

            // All four texts are resolved once at construction, so a language change afterwards
            // does not update them.
            Title = Translate("PV_Step_StepSelectAutoTeachOptions_Title");
            TableOfContentsTitle = Translate("PV_Step_StepSelectAutoTeachOptions_TableOfContents_Title");
            Instructions = Translate("PV_Step_StepSelectAutoTeachOptions_Instructions");
            Details = Translate("PV_Step_StepSelectAutoTeachOptions_Details");
        }
    }
}
