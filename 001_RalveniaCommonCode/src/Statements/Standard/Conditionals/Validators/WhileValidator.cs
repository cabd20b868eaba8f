/*
 * Validates a While instance: the base checks run first, then both sides of each expression in its
 * Condition collection are checked against the sequence state, and all errors are returned as one
 * array.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals.Validators
{
    using System.Collections.Generic;
    using Core.Language;
    using DataTypes.Sequence;
    using DataTypes.Sequence.States;
    using Definition;
    using Instances;

    public class WhileValidator : ConditionalValidatorBase
    {
        public WhileValidator(ILanguageService languageService) : base(languageService)
        {
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();
            errors.AddRange(base.OnValidate(statement, sequence, state, statementInstance));
            // Appends to the same list, so conditional errors follow the base errors.
            ValidateConditional("Condition", sequence, state, statementInstance, errors);
            return errors.ToArray();
        }
    }
}
