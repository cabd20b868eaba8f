/*
 * Sets defaults for three arguments of a statement instance, one name per OnInitialize call: two
 * bool flags set to true and an int axis number.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class MoveAxisArgumentInitializer : StatementArgumentInitializerBase
    {
        public MoveAxisArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Unlisted names fall through with no change.
            switch (argumentName)
            {
                case "WaitMotionDone":
                    instance.SetInputArgument("WaitMotionDone", true);
                    break;

                case "Relative":
                    instance.SetInputArgument("Relative", true);
                    break;

                case "AxisNumber":
                    // The value is stored as an int because of the integer literal, and writing
                    // 1.0 would store a double instead.
                    instance.SetInputArgument("AxisNumber", 1);
                    break;
            }
        }
    }
}
