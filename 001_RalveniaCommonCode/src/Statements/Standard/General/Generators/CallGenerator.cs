/*
 * Emits one GPL line that calls the method linked in the Program argument.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{
    public class CallGenerator : StatementGeneratorBase
    {
        public CallGenerator(ILanguageService languageService) : base(languageService) { }

        protected override void Generate(GplCodeSegment segment)
        {
            var statementInstance = segment.StatementInstance;
            var program = statementInstance.GetInputArgument<Common.Code.DataTypes.Gpl.GplMethodLink>("Program");

            // A link named Pick gives "Call Pick()"; the emitted call never passes arguments.
            segment.Lines.Add($"Call {program.Name}()");
        }
    }
}
