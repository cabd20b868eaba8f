using System.Collections.Generic;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    /// <summary>
    /// Checks one statement instance against its definition. Used as is for statements without a
    /// validator of their own: every argument of the definition must exist on the instance and
    /// every required input must be defined. Subclasses add their own rules in OnValidate.
    /// </summary>
    public class StatementValidatorBase
    {
        #region Fields
        private readonly ILanguageService languageService;
        #endregion

        #region Constructors
        public StatementValidatorBase(ILanguageService languageService)
        {
            this.languageService = languageService;
        }
        #endregion

        #region Methods
        public ValidationError[] Validate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            return OnValidate(statement, sequence, state, statementInstance);
        }

        /// <summary>
        /// Inputs are checked in definition order, then outputs. An input that holds a reference to
        /// another statement's output counts as defined; that link is checked by the sequence
        /// validator.
        /// </summary>
        protected virtual ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();

            foreach (var input in statement.InputArguments)
            {
                var argument = statementInstance.FindInputArgument(input.Identifier);
                if (argument == null)
                {
                    errors.Add(new InputArgumentMissingValidationError(languageService, sequence, state, statementInstance, input));
                }
                else if (input.IsRequired && !argument.IsOutputLink && !argument.IsDefined)
                {
                    errors.Add(new InputArgumentNotDefinedValidationError(languageService, sequence, state, statementInstance, input));
                }
            }

            foreach (var output in statement.OutputArguments)
            {
                if (statementInstance.FindOutputArgument(output.Identifier) == null)
                {
                    errors.Add(new OutputArgumentMissingValidationError(languageService, sequence, state, statementInstance, output));
                }
            }

            return errors.ToArray();
        }

        /// <summary>
        /// Error when the input does not link an item of type T, whether or not it is required.
        /// </summary>
        protected ValidationError[] ValidateReference<T>(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance, string argumentIdentifier)
            where T : LinkableType
        {
            var argument = statementInstance.FindInputArgument(argumentIdentifier);
            if (argument != null && (argument.IsOutputLink || argument.GetReference<T>() != null))
            {
                return new ValidationError[0];
            }

            return NotDefined(statement, sequence, state, statementInstance, argumentIdentifier);
        }

        /// <summary>
        /// Error when the string input is null or empty.
        /// </summary>
        protected ValidationError[] ValidateNonNullString(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance, string argumentIdentifier)
        {
            var argument = statementInstance.FindInputArgument(argumentIdentifier);
            if (argument != null && (argument.IsOutputLink || !string.IsNullOrEmpty(argument.GetValue<string>())))
            {
                return new ValidationError[0];
            }

            return NotDefined(statement, sequence, state, statementInstance, argumentIdentifier);
        }

        private ValidationError[] NotDefined(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance, string argumentIdentifier)
        {
            var definition = statement.FindInputArgument(argumentIdentifier);
            return new ValidationError[] { new InputArgumentNotDefinedValidationError(languageService, sequence, state, statementInstance, definition) };
        }
        #endregion
    }
}
