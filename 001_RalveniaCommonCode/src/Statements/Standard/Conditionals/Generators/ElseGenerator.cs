/*
 * Emits the Else line. When disabled it adds a marker comment but keeps Else itself live, so the
 * enclosing If and its End still form a complete block.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Generators
{
    using Core.Language;
    using Definition;
    using Generation;

    public class ElseGenerator : StatementGeneratorBase
    {
        public ElseGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            segment.Lines.Add("Else");
        }

        protected override void GenerateDisabled(GplCodeSegment segment)
        {
            segment.Lines.Add("' Disabled");
            Generate(segment);
        }
    }
}
