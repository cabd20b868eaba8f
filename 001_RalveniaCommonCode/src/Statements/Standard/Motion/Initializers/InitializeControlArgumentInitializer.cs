/*
 * Gives two boolean arguments of a statement instance their default of true, handling one argument
 * name per OnInitialize call and skipping other names.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class InitializeControlArgumentInitializer : StatementArgumentInitializerBase
    {
        public InitializeControlArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // The switch has no default branch, so an unknown name leaves the instance as it was
            // rather than failing.
            switch (argumentName)
            {
                case "EnablePower":
                    instance.SetInputArgument("EnablePower", true);
                    break;

                case "HomeRobot":
                    instance.SetInputArgument("HomeRobot", true);
                    break;
            }
        }
    }
}
