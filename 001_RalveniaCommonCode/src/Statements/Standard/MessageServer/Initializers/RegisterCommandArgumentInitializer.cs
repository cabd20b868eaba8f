/*
 * Seeds the register statement with defaults: ArgumentCount starts at 1 and CommandID at 1001.
 * Each value is set only when OnInitialize receives that argument's name, and an unknown name
 * leaves the instance unchanged.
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
    public class RegisterCommandArgumentInitializer : StatementArgumentInitializerBase
    {
        public RegisterCommandArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            if (argumentName == "ArgumentCount")
            {
                instance.SetInputArgument("ArgumentCount", (Int32)1);
            }
            // The checks are separate ifs rather than else-if, but a name can equal only one
            // literal, so a call sets at most one argument.
            if (argumentName == "CommandID")
            {
                instance.SetInputArgument("CommandID", (Int32)1001);
            }
        }
    }
}
