/*
 * Gives a statement instance's ErrorCode input argument the starting value -999. Each call handles
 * only the one argument name it is given, and any other name leaves the instance untouched.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General.Initializers
{
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class GenerateErrorArgumentInitializer : StatementArgumentInitializerBase
    {
        public GenerateErrorArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // The match is exact and case-sensitive, so a differently cased name gets no value.
            if (argumentName == "ErrorCode")
            {
                instance.SetInputArgument("ErrorCode", -999);
            }
        }
    }
}
