/*
 * Supplies a default for the numeric-get statement: when OnInitialize receives the argument name
 * Index, it stores 1 on the instance, and it ignores any other name.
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
    public class GetNumericCommandArgumentInitializer : StatementArgumentInitializerBase
    {
        public GetNumericCommandArgumentInitializer(ILanguageService languageService, ILogService logService)
            : base(languageService, logService)
        {
        }

        /// <summary>
        /// Names are compared with ordinary C# string equality, which is ordinal and
        /// case-sensitive, so index or INDEX gets no default.
        /// </summary>
        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            if (argumentName == "Index")
            {
                instance.SetInputArgument("Index", (Int32)1);
            }
        }
    }
}
