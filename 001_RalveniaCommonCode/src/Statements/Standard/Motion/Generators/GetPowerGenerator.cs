using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Generators
{
    /// <summary>
    /// Represents the GPL statement generator for the GPL_GetPower statement.
    /// </summary>
    public class GetPowerGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Create a new instance of the <see cref="GetPowerGenerator"/> class.
        /// </summary>
        /// <param name="languageService">Language service to be used by this <see cref="StatementGeneratorBase"/></param>
        public GetPowerGenerator(ILanguageService languageService)
            : base(languageService) { }

        /// <summary>
        /// Generate the GPL code for the GPL_GetPower statement.
        /// </summary>
        /// <param name="segment">The executable code corresponding to the statement.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            // The script variable is bound to the PowerState output through the ^{identifier}^
            // marker.
            StatementInstance instance = segment.StatementInstance;

            // Define our variable
            string destination = "@POWER_STATE@";
            // No null check, so the PowerState output must be defined on the statement.
            OutputArgumentInstance outputInstance = instance.FindOutputArgument("PowerState");
            segment.AddVariable(destination, "powerState", "^{" + outputInstance.Identifier + "}^");

            // Local
            segment.Lines.Add("Dim " + destination + " As Integer");

            // Lines
            segment.Lines.Add(destination + " = Controller.PowerEnabled");
        }
    }
}
