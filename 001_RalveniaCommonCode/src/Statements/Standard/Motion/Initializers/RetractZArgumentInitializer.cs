/*
 * Gives a statement instance default values for WaitMotionDone and Z, one per OnInitialize call,
 * ignoring other argument names.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class RetractZArgumentInitializer : StatementArgumentInitializerBase
    {
        public RetractZArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Case labels double as the keys passed to SetInputArgument.
            switch (argumentName)
            {
                case "WaitMotionDone":
                    instance.SetInputArgument("WaitMotionDone", true);
                    break;

                case "Z":
                    // The value is written as 300.0 so Z is stored as a double; an integer literal
                    // would store an int.
                    instance.SetInputArgument("Z", 300.0);
                    break;
            }
        }
    }
}
