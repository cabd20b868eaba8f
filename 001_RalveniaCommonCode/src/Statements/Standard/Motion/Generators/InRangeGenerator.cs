/*
 * Emits GPL that declares an Integer variable tied to the statement's Value output and assigns it
 * the result of Motion_IsInRange for the chosen location.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    public class InRangeGenerator : StatementGeneratorBase
    {
        public InRangeGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            var location = instance.GetInputArgument<GplLocationLink>("Location");

            // The token is registered through AddVariable and then written into the Dim and the
            // assignment lines. All three must use identical text.
            const string resultVar = "@IN_RANGE@";
            var outputArg = instance.FindOutputArgument("Value");
            segment.AddVariable(resultVar, "inRange", "^{" + outputArg.Identifier + "}^");

            segment.Lines.Add("Dim " + resultVar + " As Integer");
            segment.Lines.Add(resultVar + " = Motion_IsInRange(" + location.Name + ")");
        }
    }
}
