/*
 * Gives a statement instance's Speed input argument the starting value 50 when that argument is
 * initialized. Every other argument name is ignored.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General.Initializers
{
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class SetSystemSpeedArgumentInitializer : StatementArgumentInitializerBase
    {
        public SetSystemSpeedArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Only an exact, case-sensitive match on Speed triggers the assignment.
            if (argumentName == "Speed")
            {
                instance.SetInputArgument("Speed", 50);
            }
        }
    }
}
