/*
 * Fills defaults for the status-report statement: Status becomes MessageStatus.Success, CustomCode
 * becomes 1 and ErrorCode becomes -1001. A call sets one of these arguments, chosen by the
 * requested name.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Initializers
{
    /// <summary>
    /// Argument initializer.
    /// </summary>
    public class ReportCommandStatusArgumentInitializer : StatementArgumentInitializerBase
    {
        public ReportCommandStatusArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Each argument is set only when it is asked for by its exact, case-sensitive name,
            // and an unlisted name changes nothing.
            if (argumentName == "Status")
            {
                instance.SetInputArgument("Status", MessageStatus.Success);
            }
            if (argumentName == "CustomCode")
            {
                instance.SetInputArgument("CustomCode", (Int32)1);
            }
            if (argumentName == "ErrorCode")
            {
                // The inner parentheses are needed because Int32 is an identifier, not the keyword
                // int, so (Int32)-1001 would parse as subtraction from Int32 instead of a cast.
                instance.SetInputArgument("ErrorCode", (Int32)(-1001));
            }
        }
    }
}
