/*
 * Presets the two port numbers for the start-server statement: CommandPort gets 10100 and
 * StatusPort gets 10000. Each is written only when OnInitialize receives that argument name.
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
    public class StartServerArgumentInitializer : StatementArgumentInitializerBase
    {
        public StartServerArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            if (argumentName == "CommandPort")
            {
                instance.SetInputArgument("CommandPort", (Int32)10100);
            }
            // The two ports get different defaults, and a name that matches neither check leaves
            // the instance as it was.
            if (argumentName == "StatusPort")
            {
                instance.SetInputArgument("StatusPort", (Int32)10000);
            }
        }
    }
}
