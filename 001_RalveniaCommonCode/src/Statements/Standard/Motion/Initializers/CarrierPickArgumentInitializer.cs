/*
 * Writes a default input value onto a statement instance for one named argument per call, through
 * SetInputArgument. Names outside the switch leave the instance unchanged.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Initializers
{
    public class CarrierPickArgumentInitializer : StatementArgumentInitializerBase
    {
        public CarrierPickArgumentInitializer(ILanguageService languageService, ILogService logService)
        : base(languageService, logService)
        {
        }

        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Each case key repeats its label string, so renaming an argument needs both changed,
            // or the default lands under the old key.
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
                    // This is an int literal, so the value is stored as an int, unlike the double
                    // distances and percentages above.
                    instance.SetInputArgument("CarrierSpeed", 10);
                    break;
            }
        }
    }
}
