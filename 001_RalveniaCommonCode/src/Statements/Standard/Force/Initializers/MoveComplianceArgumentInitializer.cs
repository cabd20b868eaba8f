/*
 * Supplies default values for the input arguments of a move-compliance statement. Each
 * OnInitialize call receives an instance and one argument name and writes the matching default
 * onto that instance. Names are compared by case-sensitive ordinal equality, so an unknown or
 * differently cased name leaves the instance unchanged.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Initializers
{
    public class MoveComplianceArgumentInitializer : StatementArgumentInitializerBase
    {
        public MoveComplianceArgumentInitializer(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }

        /// <summary>
        /// The checks are separate ifs rather than else-ifs, but every name is distinct, so at most
        /// one argument is set per call.
        /// </summary>
        protected override void OnInitialize(StatementInstance instance, string argumentName)
        {
            // Input Arguments

            if ( argumentName == "UseForceThreshold" )
            {
                instance.SetInputArgument("UseForceThreshold", false);
            }
            if ( argumentName == "ComplianceForce" )
            {
                instance.SetInputArgument("ComplianceForce", 5.0);
            }
            if ( argumentName == "ComplianceGainPercent" )
            {
                instance.SetInputArgument("ComplianceGainPercent", 100.0);
            }
            if ( argumentName == "ForceThreshold" )
            {
                instance.SetInputArgument("ForceThreshold", 10.0);
            }
            if ( argumentName == "MaximumOvershoot" )
            {
                instance.SetInputArgument("MaximumOvershoot", 25.0);
            }
            if ( argumentName == "Timeout" )
            {
                // Timeout is passed as an int literal, while the other numeric defaults here are
                // doubles.
                instance.SetInputArgument("Timeout", 10);
            }
        }
    }
}
