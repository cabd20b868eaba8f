/*
 * Emits one generated line that calls GenerateError with the statement's "ErrorCode" argument
 * value.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    /// <summary>
    /// Creates a new instance of the <see cref="GenerateErrorGenerator"/> class
    /// </summary>
    /// <param name="languageService">The service providing localization</param>
    public class GenerateErrorGenerator : StatementGeneratorBase
    {
        public GenerateErrorGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            // The argument's value is concatenated directly into the call text; an error code of
            // 42 produces GenerateError(42).
            var errorCode = GetArgumentValueType(instance, "ErrorCode");
            var expression = "GenerateError(" + errorCode + ")";


            // The call is the segment's only line; nothing is declared or reset around it.
            segment.Lines.Add(expression);
        }
    }
}
