/*
 * Emits a single line of generated code that pauses the running program by calling Thread.Sleep
 * with the statement's "Time" argument.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{

    /// <summary>
    /// Creates a new instance of the <see cref="DelayGenerator"/> class
    /// </summary>
    /// <param name="languageService">The service providing localization</param>
    public class DelayGenerator : StatementGeneratorBase
    {
        public DelayGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            // The value is inserted as text as returned, with no unit conversion; a Time of 500
            // yields the line Thread.Sleep(500).
            var timeInMilliseconds = GetArgumentValueType(instance, "Time");


            var expression = "Thread.Sleep(" + timeInMilliseconds + ")";


            segment.Lines.Add(expression);
        }
    }
}
