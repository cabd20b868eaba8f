/*
 * Validates a register-command statement. It checks that the command name is not a null string and
 * then appends the base validator's errors.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Validators
{
    public class RegisterCommandValidator : StatementValidatorBase
    {
        /// <summary>
        /// Kept from the constructor. It is not read in this class.
        /// </summary>
        private readonly ILanguageService languageService;

        public RegisterCommandValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();

            // Only the name is checked here. The argument count and the command ID are left to the
            // base validation.
            var nameErrors = ValidateNonNullString(statement, sequence, state, statementInstance, RegisterMessageServerCommandStatement.Argument_Name);
            errors.AddRange(nameErrors);

            var baseErrors = base.OnValidate(statement, sequence, state, statementInstance);
            errors.AddRange(baseErrors);

            return errors.ToArray();
        }
    }
}
