/*
 * Emits one GPL assignment that sets Robot.Payload to the statement's Percent argument, as text
 * returned by GetArgumentValueType.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class SetPayloadGenerator : StatementGeneratorBase
    {
        public SetPayloadGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var percent = GetArgumentValueType(instance, "Percent");
            segment.Lines.Add("Robot.Payload = " + percent);
        }
    }
}
