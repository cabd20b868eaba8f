/*
 * Provides defaults for six trigger arguments of a statement instance, one name per OnInitialize
 * call: two enum values, an int signal and three doubles. Each is stored with an explicit type
 * argument on SetInputArgument, and unlisted names change nothing.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class MoveTriggerArgumentInitializer : StatementArgumentInitializerBase
    {
        public MoveTriggerArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Labels and keys are the same strings, so both must change together.
            switch (argumentName)
            {
                case "Channel":
                    // The explicit type argument makes the stored value a MoveTriggerChannel, and
                    // the Mode case does the same with MoveTriggerMode.
                    instance.SetInputArgument<MoveTriggerChannel>(
                    "Channel", MoveTriggerChannel.Primary);
                    break;

                case "Mode":
                    instance.SetInputArgument<MoveTriggerMode>(
                    "Mode", MoveTriggerMode.PercentFromMotionEnd);
                    break;

                case "Signal":
                    instance.SetInputArgument<int>("Signal", 20001);
                    break;

                case "Percent":
                    // Because the type argument is given explicitly, an integer literal in this or
                    // the next two cases would still be stored as a double.
                    instance.SetInputArgument<double>("Percent", 25.0);
                    break;

                case "Distance":
                    instance.SetInputArgument<double>("Distance", 5.0);
                    break;

                case "Time":
                    instance.SetInputArgument<double>("Time", 0.25);
                    break;
            }
        }
    }
}
