/*
 * Validates a DefineGripperStatement instance by checking its profile reference when the gripper
 * is a servo type. Other gripper types produce no errors from this validator.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Validators
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.DataTypes.Sequence;
    using Ralvenia.Common.Code.DataTypes.Sequence.States;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Core.Language;
    using System.Collections.Generic;

    public class DefineGripperValidator : StatementValidatorBase
    {
        private readonly ILanguageService languageService;

        public DefineGripperValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            List<ValidationError> errors = new List<ValidationError>();

            var gripperType = statementInstance.GetInputArgument<GripperType>(DefineGripperStatement.Argument_GripperType);

            // Only servo grippers use the profile, so a DigitalIO gripper with no profile set is
            // not reported. This matches the generator, which reads Profile only in its Servo
            // branch.
            if (gripperType == GripperType.Servo)
            {
                ValidationError[] resourceErrors = this.ValidateReference<GplProfileLink>(statement, sequence, state, statementInstance, DefineGripperStatement.Argument_Profile);
                errors.AddRange(resourceErrors);
            }

            // Returns an empty array, not null, when nothing was found.
            return errors.ToArray();
        }
    }
}
