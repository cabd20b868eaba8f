/*
 * Emits a Case line for the instance's formatted Condition, using the shared formatter from
 * ConditionalGenerator. When disabled it writes a marker comment and the same Case line commented
 * out, so that branch produces no code.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using DataTypes.Conditions;
    using Generation;
    using Instances;

    public class CaseGenerator : ConditionalGenerator
    {
        public CaseGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var conditional = FormatConditional("Condition", segment.StatementInstance);
            segment.Lines.Add($"Case {conditional}");
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            segment.Lines.Add("' Disabled");
            var conditional = FormatConditional("Condition", segment.StatementInstance);
            segment.Lines.Add($"'Case {conditional}");
        }
    }
}
