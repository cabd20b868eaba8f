/*
 * Gives the value-get statement a starting Index of 1 when OnInitialize receives that argument
 * name, and leaves every other argument unset.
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
    public class GetValueCommandArgumentInitializer : StatementArgumentInitializerBase
    {
        public GetValueCommandArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Only the exact, case-sensitive name Index matches, and the default is stored as a
            // 32-bit integer.
            if (argumentName == "Index")
            {
                instance.SetInputArgument("Index", (Int32)1);
            }
        }
    }
}
