/*
 * Validates a get-vision-location statement by checking the Location or Frame reference that
 * LocationMode selects. It also checks Offset for the two modes that use one, then appends the
 * base validation errors. References that don't apply to the chosen mode are not checked here.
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
    
    public class GetVisionLocationValidator : StatementValidatorBase
    {
        readonly ILanguageService languageService;

        public GetVisionLocationValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var result = new List<ValidationError>();
        
            // Unlike the stereo validator, no fiducial mode is read here, so there is no
            // VisionPlane check.
            var locationMode = statementInstance.GetInputArgument<VisionLocationMode>(nameof(GetVisionLocation.LocationMode));

            // A value outside the four cases falls through the switch and also fails the offset
            // test below, which leaves only the base errors.
            switch(locationMode)
            {
                // Both location modes write into a location, so both require the Location
                // reference.
                case VisionLocationMode.Location:
                case VisionLocationMode.LocationNoOffset:
                    var locationValidationResult = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, nameof(GetVisionLocation.Location));
                    result.AddRange(locationValidationResult);
                    break;

                case VisionLocationMode.Frame:
                // FrameNoOffset mode checks the Frame argument, the same as Frame mode.
                case VisionLocationMode.FrameNoOffset:
                    var frameValidationResult = this.ValidateReference<GplFrameLink>(statement, sequence, state, statementInstance, nameof(GetVisionLocation.Frame));
                    result.AddRange(frameValidationResult);
                    break;
            }
            
            // Only Location and Frame need an offset. LocationNoOffset and FrameNoOffset skip this check even
            // if an Offset is set.
            if(locationMode == VisionLocationMode.Location || locationMode == VisionLocationMode.Frame)
            {
                var offsetValidationResult = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, nameof(GetVisionLocation.Offset));
                result.AddRange(offsetValidationResult);
            }

            // For example, LocationNoOffset validates Location alone before the base rules, while
            // Frame validates Frame, then Offset, then the base rules.
            var validationResult = base.OnValidate(statement, sequence, state, statementInstance);
            result.AddRange(validationResult);

            return result.ToArray();
        }
    }
}
