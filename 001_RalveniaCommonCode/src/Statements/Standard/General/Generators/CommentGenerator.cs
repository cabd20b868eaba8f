/*
 * Turns the statement's Text argument into a single GPL comment line.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    public class CommentGenerator : StatementGeneratorBase
    {
        public CommentGenerator(ILanguageService languageService) : base(languageService) { }

        protected override void Generate(GplCodeSegment segment)
        {
            var statementInstance = segment.StatementInstance;
            var message = statementInstance.GetInputArgument<string>("Text");

            // The leading apostrophe marks a comment, and the text is inserted unchanged, so Text
            // home becomes 'home.
            segment.Lines.Add($"'{message}");
        }
    }
}
