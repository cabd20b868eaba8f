/*
 * Gives default integer inputs to a statement instance, one argument name per call: Start gets 1,
 * Count gets 3, and any other name is left unset.
 */
using System;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Initializers
{
    public class ForArgumentInitializer : StatementArgumentInitializerBase
    {
        public ForArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }

        /// <summary>
        /// The two checks are separate ifs on exact, case-sensitive names, so each call writes at
        /// most one argument. An unmatched name does nothing.
        /// </summary>
        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            if (argumentName == "Start")
            {
                instance.SetInputArgument<System.Int32>("Start", 1);
            }
            if (argumentName == "Count")
            {
                instance.SetInputArgument<System.Int32>("Count", 3);
            }
        }
    }
}
