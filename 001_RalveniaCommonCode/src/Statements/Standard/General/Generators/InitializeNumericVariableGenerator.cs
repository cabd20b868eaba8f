/*
 * Emits a single assignment line that sets a numeric variable, chosen by its "Variable" link, to
 * the statement's "Value" argument.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
namespace Ralvenia.Common.Code.Statements.Standard.General.Generators
{

    /// <summary>
    /// Creates a new instance of the <see cref="InitializeNumericVariableGenerator"/> class
    /// </summary>
    /// <param name="languageService">The service providing localization</param>
    public class InitializeNumericVariableGenerator : StatementGeneratorBase
    {
        public InitializeNumericVariableGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override void Generate(GplCodeSegment segment)
        {
            var instance = segment.StatementInstance;

            // Only the link's Name is used, and it is read without a null check, so the Variable
            // argument must be set before generation.
            var variable = instance.GetInputArgument<GplNumericVariableLink>("Variable");

            var value = GetArgumentValueType(instance, "Value");

            // With a variable named Count and a value of 10 the emitted line is Count = 10.
            segment.Lines.Add(variable.Name + " = " + value);

        }
    }
}
