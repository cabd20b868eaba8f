/*
 * Validates a stereo-location statement by using two enum inputs to choose which references to
 * check. LocationMode decides between the Location and Frame references and whether Offset is
 * needed. FiducialMode decides whether VisionPlane is needed. Errors from each check and from the
 * base validation are collected in that order and returned as one array.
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
    
    public class GetStereoLocationValidator : StatementValidatorBase
    {
        readonly ILanguageService languageService;

        public GetStereoLocationValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var result = new List<ValidationError>();

            var locationMode = statementInstance.GetInputArgument<VisionLocationMode>(nameof(GetStereoLocation.LocationMode));

            // A mode outside the four handled cases adds no Location or Frame errors, so only the
            // later checks apply to it.
            switch(locationMode)
            {
                case VisionLocationMode.Location:
                case VisionLocationMode.LocationNoOffset:
                    var locationValidationResult = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, nameof(GetStereoLocation.Location));
                    result.AddRange(locationValidationResult);
                    break;

                case VisionLocationMode.Frame:
                case VisionLocationMode.FrameNoOffset:
                    var frameValidationResult = this.ValidateReference<GplFrameLink>(statement, sequence, state, statementInstance, nameof(GetStereoLocation.Frame));
                    result.AddRange(frameValidationResult);
                    break;
            }

            // The offset is required only for Location and Frame.
            if(locationMode == VisionLocationMode.Location || locationMode == VisionLocationMode.Frame)
            {
                var offsetValidationResult = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, nameof(GetStereoLocation.Offset));
                result.AddRange(offsetValidationResult);
            }

            var mode = statementInstance.GetInputArgument<FiducialMode>(nameof(GetStereoLocation.FiducialMode));
            // Only the two fixed-Z fiducial modes require a VisionPlane location; every other
            // fiducial mode skips this check.
            if (mode == FiducialMode.Single_FixedZ || mode == FiducialMode.Double_FixedZ)
            {
                var validationResult = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, nameof(GetStereoLocation.VisionPlane));
                result.AddRange(validationResult);
            }


            // For example, LocationMode Frame with FiducialMode Double_FixedZ checks Frame, then
            // Offset, then VisionPlane, then the base rules, and the errors keep that order.
            var returnValidationResult = base.OnValidate(statement, sequence, state, statementInstance);
            result.AddRange(returnValidationResult);

            return result.ToArray();
        }
    }
}
