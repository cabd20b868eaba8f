/*
 * Emits Do While with the formatted Condition, closed by the Loop line from the End generator.
 * When disabled it writes Do While False after a marker comment, so the body is skipped.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using DataTypes.Conditions;
    using Generation;
    using Instances;

    public class WhileGenerator : ConditionalGenerator
    {
        public WhileGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var conditional = FormatConditional("Condition", segment.StatementInstance);
            segment.Lines.Add($"Do While {conditional}");
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            segment.Lines.Add("' Disabled");
            segment.Lines.Add("Do While False");
        }
    }
}
