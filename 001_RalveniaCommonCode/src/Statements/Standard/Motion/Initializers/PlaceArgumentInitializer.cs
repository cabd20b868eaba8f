/*
 * Fills the height, approach mode and both compliance arguments of a statement instance with
 * defaults, one argument per OnInitialize call. Names outside the switch leave the instance
 * untouched.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class PlaceArgumentInitializer : StatementArgumentInitializerBase
    {
        public PlaceArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // The values mirror PickArgumentInitializer exactly, so keep the two in step if a
            // default is meant to apply to both.
            switch (argumentName)
            {
                case "Height":
                    instance.SetInputArgument("Height", 25.4);
                    break;

                case "ApproachMode":
                    // The enum type is given explicitly, so the stored value is a
                    // MoveApproachMode.
                    instance.SetInputArgument<MoveApproachMode>("ApproachMode",
                    MoveApproachMode.WorldZ);
                    break;

                case "CompliancePercent":
                    instance.SetInputArgument("CompliancePercent", 50.0);
                    break;

                case "ComplianceApproach":
                    instance.SetInputArgument("ComplianceApproach", 10.0);
                    break;
            }
        }
    }
}
