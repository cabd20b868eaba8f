/*
 * Shared base for validators of statements that carry a conditional collection.
 * ValidateConditional checks both sides of every expression against the current sequence state and
 * appends errors to a list the caller owns. The static IsValid separately checks that each
 * output-argument reference in a collection points at an instruction that exists somewhere in the
 * sequence.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using System.Collections.Generic;
    using System.Linq;
    using Core.Language;
    using DataTypes.Conditions;
    using DataTypes.Sequence;
    using DataTypes.Sequence.States;
    using Definition;
    using Instances;
    public abstract class ConditionalValidatorBase : StatementValidatorBase
    {
        private readonly ILanguageService languageService;

        public ConditionalValidatorBase(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected void ValidateConditional(string argumentIdentifier, GplSequence sequence, ISequenceState state, StatementInstance instance, List<ValidationError> errors)
        {
            var conditional = instance.GetInputArgument<ConditionalCollection>(argumentIdentifier);
            foreach (var expression in conditional.Expressions)
            {
                // Each side is checked on its own, so an expression failing on both sides adds two
                // identical errors, and a passing expression adds none.
                if (!expression.Item1.Validate(state))
                {
                    errors.Add(new ConditionalValidationError(this.languageService, sequence, state, instance));
                }

                if (!expression.Item2.Validate(state))
                {
                    errors.Add(new ConditionalValidationError(this.languageService, sequence, state, instance));
                }
            }
        }

        public static bool IsValid(GplSequence sequence, ConditionalCollection conditionalCollection)
        {
            // Identifiers of every instruction across all states of the sequence, collected once
            // so that each reference check is a plain lookup.
            var statements = sequence.States.SelectMany(s => s.Instructions).Select(i => i.Identifier).ToArray();
            var result = true;
            // Returns false at the first bad reference; items that are not output arguments are
            // skipped, so an empty collection, or one without such items, counts as valid.
            foreach (var expression in conditionalCollection.Expressions)
            {
                if (expression.Item1 is ConditionalItemOutputArgument arg)
                {
                    result = IsValid(statements, arg);
                    if (!result)
                    {
                        return false;
                    }
                }
                
                if (expression.Item2 is ConditionalItemOutputArgument arg2)
                {
                    result = IsValid(statements, arg2);
                    if (!result)
                    {
                        return false;
                    }
                }
            }

            return result;
        }

        private static bool IsValid(string[] statements, ConditionalItemOutputArgument argument)
        {
            var reference = argument.Reference;
            // A reference that was never set counts as invalid.
            if (reference == null)
            {
                return false;
            }

            return statements.Contains(reference.StatementInstanceIdentifier);
        }
    }
}
