/*
 * Gives a move-to-touch statement instance its default input arguments, one named argument per
 * OnInitialize call, and ignores names it does not recognise.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Initializers
{
    public class MoveToTouchArgumentInitializer : StatementArgumentInitializerBase
    {
        public MoveToTouchArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Input Arguments

            if ( argumentName == "Direction" )
            {
                // The direction default is a MoveToTouchDirection enum value, unlike the double
                // defaults that follow.
                instance.SetInputArgument("Direction", MoveToTouchDirection.ToolZPositive);
            }
            if ( argumentName == "Force" )
            {
                // Force, MaxDistance and Retract are passed as double literals, so writing 5
                // instead of 5.0 would pass an int.
                instance.SetInputArgument("Force", 5.0);
            }
            if ( argumentName == "MaxDistance" )
            {
                instance.SetInputArgument("MaxDistance", 100.0);
            }
            if ( argumentName == "Retract" )
            {
                instance.SetInputArgument("Retract", 5.0);
            }
        }
    }
}
