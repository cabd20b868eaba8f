/*
 * Validates a report-command-status statement. It reads the Status input, checks the variable link
 * that belongs to that status, and then appends the base validator's errors. Its cases mirror the
 * value-carrying branches of ReportMessageServerCommandStatusStatement.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Validators
{
    public class ReportCommandStatusValidator : StatementValidatorBase
    {
        /// <summary>
        /// Kept from the constructor. It is not read in this class.
        /// </summary>
        private readonly ILanguageService languageService;

        public ReportCommandStatusValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();

            var statusType = statementInstance.GetInputArgument<MessageStatus>(ReportMessageServerCommandStatusStatement.Argument_Status);

            // Error and Custom have no case, so their codes and message get no reference check
            // here. They reach only the base checks.
            switch (statusType)
            {
                case MessageStatus.Pallet:
                    var palletErrors = ValidateReference<GplPalletLink>(statement, sequence, state, statementInstance, ReportMessageServerCommandStatusStatement.Argument_Pallet);
                    errors.AddRange(palletErrors);
                    break;
                case MessageStatus.Profile:
                    var profileErrors = ValidateReference<GplProfileLink>(statement, sequence, state, statementInstance, ReportMessageServerCommandStatusStatement.Argument_Profile);
                    errors.AddRange(profileErrors);
                    break;
                case MessageStatus.Location:
                    var locationErrors = ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, ReportMessageServerCommandStatusStatement.Argument_Location);
                    errors.AddRange(locationErrors);
                    break;
                // The three numeric statuses share one link check, as they share one visible
                // input.
                case MessageStatus.Integer:
                case MessageStatus.Single:
                case MessageStatus.Double:
                    var numericErrors = ValidateReference<GplNumericVariableLink>(statement, sequence, state, statementInstance, ReportMessageServerCommandStatusStatement.Argument_NumericVariable);
                    errors.AddRange(numericErrors);
                    break;
                case MessageStatus.String:
                    var stringErrors = ValidateReference<GplStringVariableLink>(statement, sequence, state, statementInstance, ReportMessageServerCommandStatusStatement.Argument_StringVariable);
                    errors.AddRange(stringErrors);
                    break;
            }

            // Base errors are added after the status-specific ones.
            var baseErrors = base.OnValidate(statement, sequence, state, statementInstance);
            errors.AddRange(baseErrors);

            return errors.ToArray();
        }
    }
}
