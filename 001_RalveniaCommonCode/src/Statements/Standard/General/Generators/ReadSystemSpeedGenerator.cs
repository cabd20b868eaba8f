/*
 * Emits generated code that declares an integer variable and fills it from Controller.SystemSpeed,
 * tying that variable to the statement's "Value" output.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{

    /// <summary>
    /// Creates a new instance of the <see cref="ReadSystemSpeedGenerator"/> class
    /// </summary>
    /// <param name="languageService">The service providing localization</param>
    public class ReadSystemSpeedGenerator : StatementGeneratorBase
    {
        public ReadSystemSpeedGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;
            var variable = "@SYSTEM_SPEED@";
            var response = instance.FindOutputArgument("Value");
            // The token is registered with the name systemSpeed and the output identifier wrapped
            // in ^{ and }^. The two lines below reuse the same token string, so both refer to that
            // registered variable.
            segment.AddVariable(variable, "systemSpeed", "^{" + response.Identifier + "}^");

            segment.Lines.Add("Dim " + variable + " As Integer");

            segment.Lines.Add(variable + " = Controller.SystemSpeed");
        }
    }
}
