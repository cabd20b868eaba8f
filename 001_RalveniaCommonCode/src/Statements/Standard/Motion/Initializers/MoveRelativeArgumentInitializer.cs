/*
 * Handles a single argument, WaitMotionDone, by setting it to true on the statement instance.
 * OnInitialize ignores every other argument name.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class MoveRelativeArgumentInitializer : StatementArgumentInitializerBase
    {
        public MoveRelativeArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Adding a default for another argument means adding a case whose label and key
            // strings match.
            switch (argumentName)
            {
                case "WaitMotionDone":
                    instance.SetInputArgument("WaitMotionDone", true);
                    break;
            }
        }
    }
}
