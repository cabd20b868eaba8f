/*
 * Opens a Select True block, so each following Case line is taken when its condition evaluates to
 * True. When disabled only a commented line is written, matching the commented End Select.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using Core.Settings;
    using Definition;
    using Generation;

    public class SelectGenerator : StatementGeneratorBase
    {
        public SelectGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            segment.Lines.Add("Select True");
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            segment.Lines.Add("' Select True");
        }
    }
}
