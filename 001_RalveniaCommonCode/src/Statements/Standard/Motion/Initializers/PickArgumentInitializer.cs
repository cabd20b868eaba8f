/*
 * Assigns defaults for height, approach mode and two compliance arguments on a statement instance,
 * one argument per OnInitialize call through SetInputArgument. Any other name passes through with
 * no effect.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class PickArgumentInitializer : StatementArgumentInitializerBase
    {
        public PickArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            switch (argumentName)
            {
                case "Height":
                    // The same height, approach mode and compliance values appear in
                    // PlaceArgumentInitializer, so a shared change has to be made in both.
                    instance.SetInputArgument("Height", 25.4);
                    break;

                case "ApproachMode":
                    instance.SetInputArgument<MoveApproachMode>("ApproachMode",
                    MoveApproachMode.WorldZ);
                    break;

                case "CompliancePercent":
                    // The compliance defaults are doubles because of the .0 literals.
                    instance.SetInputArgument("CompliancePercent", 50.0);
                    break;

                case "ComplianceApproach":
                    instance.SetInputArgument("ComplianceApproach", 10.0);
                    break;
            }
        }
    }
}
