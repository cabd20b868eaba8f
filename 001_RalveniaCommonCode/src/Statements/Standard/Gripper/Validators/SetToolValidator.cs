/*
 * Validates a SetToolStatement instance by passing its Tool location link to the base reference
 * check when the mode is Set. In any other mode nothing is checked and no errors are returned.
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

    public class SetToolValidator : StatementValidatorBase
    {
        private readonly ILanguageService languageService;

        public SetToolValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(
            StatementDefinitionBase statement,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance statementInstance)
        {
            List<ValidationError> errors = new List<ValidationError>();

            SetToolMode toolMode = statementInstance.GetInputArgument<SetToolMode>(SetToolStatement.Argument_ToolMode);
            // The same rule drives visibility and generation: Tool matters only in Set mode, so an
            // unset Tool under Clear is not an error.
            if (toolMode == SetToolMode.Set)
            {
                ValidationError[] resourceErrors = this.ValidateReference<GplLocationLink>(
                                                   statement,
                                                   sequence,
                                                   state,
                                                   statementInstance,
                                                   SetToolStatement.Argument_Tool);
                errors.AddRange(resourceErrors);
            }

            // Errors are collected in a list and returned as an array, which is empty when the
            // mode is not Set or the reference check reports nothing.
            return errors.ToArray();
        }
    }
}
