/*
 * Checks a focus-fiducial statement: the Location reference is validated only when UpdateLocation
 * is true, and the base validation runs afterwards. Errors from both are merged into one array,
 * with the Location errors first.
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

    public class FocusFiducialValidator : StatementValidatorBase
    {
        readonly ILanguageService languageService;

        public FocusFiducialValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var result = new List<ValidationError>();

            // When UpdateLocation is false, an empty Location is not reported, which agrees with
            // the generator, since it writes to the location only in the true case.
            var updateLocation = statementInstance.GetInputArgument<bool>(nameof(Data.FocusFiducial.UpdateLocation));

            if(updateLocation)
            {
                var locationValidationResult = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, nameof(Data.FocusFiducial.Location));
                result.AddRange(locationValidationResult);
            }

            // Base errors are appended after any Location errors, so they come last in the
            // returned array.
            var validationResult = base.OnValidate(statement, sequence, state, statementInstance);
            result.AddRange(validationResult);

            return result.ToArray();
        }
    }
}
