/*
 * Emits a single GPL Motion_SetHead call. Its only argument is the statement's Head argument, as
 * text returned by GetArgumentValueType.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class SetHeadGenerator : StatementGeneratorBase
    {
        public SetHeadGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var head = GetArgumentValueType(instance, "Head");

            segment.Lines.Add("Motion_SetHead(" + head + ")");
        }
    }
}
