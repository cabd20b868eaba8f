/*
 * Emits a counting loop header: it declares an iterator placeholder, registers it as the variable
 * behind the statement's Iterator output, and writes a For line running from the start value to
 * the count value.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using Definition;
    using Generation;
    using Instances;

    public class ForGenerator : StatementGeneratorBase
    {
        public ForGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;
            // Count becomes the upper bound of the For, not a number of passes: start 2 and count
            // 5 give "For ... = 2 To 5", four passes.
            var count = GetArgumentValueType(instance, ForStatement.Argument_Count);
            var start = GetArgumentValueType(instance, ForStatement.Argument_StartIndex);
            Generate(segment, start, count);
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            segment.Lines.Add("' Disabled");
            // "1 To 0" runs zero times, so the body is skipped while the Dim, the For and the
            // End's Next stay balanced.
            Generate(segment, "1", "0");
        }

        private void Generate(GplCodeSegment segment, string startIndex, string countText)
        {
            var instance = segment.StatementInstance;
            var iteratorVariable = "@FOR_ITERATOR@";
            var iterator = instance.FindOutputArgument(ForStatement.Output_Iterator);
            segment.AddVariable(iteratorVariable, "loopCount", $"^{{{iterator.Identifier}}}^");
            segment.Lines.Add($"Dim {iteratorVariable} As Integer");
            segment.Lines.Add($"For {iteratorVariable} = {startIndex} To {countText}");
        }
    }
}
