/*
 * Validates a load-vision-project statement by checking only the argument that its Mode selects: a
 * named project string, an existing project reference or a string variable reference. The base
 * validation then runs, and its errors are appended after the mode-specific ones.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Validators
{
    using Definition;
    using Instances;
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.DataTypes.Sequence;
    using Ralvenia.Common.Code.DataTypes.Sequence.States;
    using Ralvenia.Common.Core.Language;
    using System.Collections.Generic;

    public class LoadVisionProjectValidator : StatementValidatorBase
    {
        readonly ILanguageService languageService;

        public LoadVisionProjectValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var result = new List<ValidationError>();

            var mode = statementInstance.GetInputArgument<LoadVisionProjectMode>(nameof(LoadVisionProject.Mode));

            // A mode other than these three adds no mode-specific errors and goes straight to the
            // base validation.
            switch(mode)
            {
                case LoadVisionProjectMode.NamedProject:
                    // A named project is a plain string, so it goes through ValidateNonNullString
                    // instead of a reference check.
                    var namedProjectValidationResult = ValidateNonNullString(statement, sequence, state, statementInstance, nameof(LoadVisionProject.NamedProject));
                    result.AddRange(namedProjectValidationResult);
                    break;

                case LoadVisionProjectMode.ExistingProject:
                    var loadVisionProjectValidationResult = this.ValidateReference<VisionProjectLink>(statement, sequence, state, statementInstance, nameof(LoadVisionProject.ExistingProject));
                    result.AddRange(loadVisionProjectValidationResult);
                    break;

                case LoadVisionProjectMode.Variable:
                    // Variable mode checks the Variable argument as a GplStringVariableLink
                    // reference; the other two arguments are not checked in this mode.
                    var variableValidationResult = this.ValidateReference<GplStringVariableLink>(statement, sequence, state, statementInstance, nameof(LoadVisionProject.Variable));
                    result.AddRange(variableValidationResult);
                    break;
            }

            var validationResult = base.OnValidate(statement, sequence, state, statementInstance);
            result.AddRange(validationResult);

            return result.ToArray();
        }
    }
}
