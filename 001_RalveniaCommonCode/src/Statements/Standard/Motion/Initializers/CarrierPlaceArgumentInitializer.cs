/*
 * Sets per-argument defaults on a statement instance. Each OnInitialize call handles one argument
 * name and stores a constant through SetInputArgument, ignoring any name the switch does not list.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class CarrierPlaceArgumentInitializer : StatementArgumentInitializerBase
    {
        public CarrierPlaceArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // The values match CarrierPickArgumentInitializer case for case, so a change meant for
            // both has to be made in each file.
            switch (argumentName)
            {
                case "ToolZDistance":
                    instance.SetInputArgument("ToolZDistance", 100.0);
                    break;

                case "WorldZDistance":
                    instance.SetInputArgument("WorldZDistance", 25.0);
                    break;

                case "ComplianceApproach":
                    instance.SetInputArgument("ComplianceApproach", 10.0);
                    break;

                case "CompliancePercent":
                    instance.SetInputArgument("CompliancePercent", 50.0);
                    break;

                case "CarrierSpeed":
                    // The integer literal makes this value an int, while the four entries above
                    // are doubles.
                    instance.SetInputArgument("CarrierSpeed", 10);
                    break;
            }
        }
    }
}
