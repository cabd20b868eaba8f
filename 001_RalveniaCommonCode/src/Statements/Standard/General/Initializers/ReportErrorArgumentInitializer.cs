/*
 * Seeds starting values for a statement instance's input arguments. The four Allow flags become
 * true, CustomMessage becomes an empty string, and five signal and input names get fixed numbers.
 * Each call handles only the one argument name it is given, and names not listed here are left
 * unset.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General.Initializers
{
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class ReportErrorArgumentInitializer : StatementArgumentInitializerBase
    {
        public ReportErrorArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        /// <summary>
        /// The checks are separate ifs rather than else-ifs, but the names are distinct, so at most
        /// one branch runs per call.
        /// </summary>
        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            if (argumentName == "AllowRetry")
            {
                instance.SetInputArgument("AllowRetry", true);
            }

            if (argumentName == "AllowProceed")
            {
                instance.SetInputArgument("AllowProceed", true);
            }

            if (argumentName == "AllowSkip")
            {
                instance.SetInputArgument("AllowSkip", true);
            }

            if (argumentName == "AllowAbort")
            {
                instance.SetInputArgument("AllowAbort", true);
            }

            if (argumentName == "CustomMessage")
            {
                instance.SetInputArgument("CustomMessage", string.Empty);
            }

            // SignalOutput, RetryInput, ProceedInput, RetrSkipInput and AbortInput get the
            // consecutive numbers 20001 to 20005, in that order.
            if (argumentName == "SignalOutput")
            {
                instance.SetInputArgument("SignalOutput", 20001);
            }

            if (argumentName == "RetryInput")
            {
                instance.SetInputArgument("RetryInput", 20002);
            }

            if (argumentName == "ProceedInput")
            {
                instance.SetInputArgument("ProceedInput", 20003);
            }

            // The value is matched and stored under the exact spelling RetrSkipInput, so a request
            // made under any other spelling gets no value.
            if (argumentName == "RetrSkipInput")
            {
                instance.SetInputArgument("RetrSkipInput", 20004);
            }

            if (argumentName == "AbortInput")
            {
                instance.SetInputArgument("AbortInput", 20005);
            }
        }
    }
}
