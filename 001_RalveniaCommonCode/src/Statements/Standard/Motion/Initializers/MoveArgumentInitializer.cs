/*
 * Assigns default inputs to a statement instance one argument at a time. OnInitialize matches the
 * name and stores a double, enum or bool through SetInputArgument, and does nothing for unlisted
 * names.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class MoveArgumentInitializer : StatementArgumentInitializerBase
    {
        public MoveArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            switch (argumentName)
            {
                case "Height":
                    // Height uses the same 25.4 default as the pick and place initializers.
                    instance.SetInputArgument("Height", 25.4);
                    break;

                case "Mode":
                    // The explicit type argument makes the stored value a MoveMode, and the
                    // approach case below does the same with MoveApproachMode.
                    instance.SetInputArgument<MoveMode>("Mode", MoveMode.Move);
                    break;

                case "ApproachMode":
                    instance.SetInputArgument<MoveApproachMode>("ApproachMode",
                    MoveApproachMode.WorldZ);
                    break;

                case "WaitMotionDone":
                    instance.SetInputArgument("WaitMotionDone", true);
                    break;
            }
        }
    }
}
