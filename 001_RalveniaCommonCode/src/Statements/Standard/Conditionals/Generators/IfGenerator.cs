/*
 * Emits "If (condition) Then" from the formatted Condition. When disabled it writes If False Then
 * after a marker comment, so the body never runs yet the matching End If still closes it.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using DataTypes.Conditions;
    using Generation;
    using Instances;

    public class IfGenerator : ConditionalGenerator
    {
        public IfGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var conditional = FormatConditional("Condition", segment.StatementInstance);
            segment.Lines.Add($"If ({conditional}) Then");
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            segment.Lines.Add("' Disabled");
            segment.Lines.Add("If False Then");
        }
    }
}
