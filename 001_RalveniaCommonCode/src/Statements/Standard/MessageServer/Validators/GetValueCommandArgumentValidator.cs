/*
 * Validates a get-command-argument statement. It reads the selected value type and checks that the
 * variable link belonging to that type refers to a valid target. The type-specific reference
 * errors are collected first, and the base validator's errors are appended after them.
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
    public class GetValueCommandArgumentValidator : StatementValidatorBase
    {
        /// <summary>
        /// Kept from the constructor. This class does not read it.
        /// </summary>
        private readonly ILanguageService languageService;

        public GetValueCommandArgumentValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        /// <summary>
        /// Returns an empty array when nothing fails. A type value that matches no case skips the
        /// reference check, and only the base errors remain.
        /// </summary>
        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();

            var type = statementInstance.GetInputArgument<ValueArgumentType>(GetMessageServerNumericCommandArgumentStatement.Argument_Type);

            switch (type)
            {
                // All three numeric types validate the same "NumericVariable" link, matching the
                // name the generator reads for them.
                case ValueArgumentType.Integer:
                case ValueArgumentType.Single:
                case ValueArgumentType.Double:
                    // The link names are literal strings and must stay in step with the names
                    // GetValueCommandArgumentGenerator uses.
                    var numericError = ValidateReference<GplNumericVariableLink>(statement, sequence, state, statementInstance, "NumericVariable");
                    errors.AddRange(numericError);
                    break;
                case ValueArgumentType.String:
                    var stringError = ValidateReference<GplStringVariableLink>(statement, sequence, state, statementInstance, "StringVariable");
                    errors.AddRange(stringError);
                    break;
                case ValueArgumentType.Profile:
                    var profileError = ValidateReference<GplProfileLink>(statement, sequence, state, statementInstance, "ProfileVariable");
                    errors.AddRange(profileError);
                    break;
                case ValueArgumentType.Pallet:
                    var palletErrors = ValidateReference<GplPalletLink>(statement, sequence, state, statementInstance, "PalletVariable");
                    errors.AddRange(palletErrors);
                    break;
                case ValueArgumentType.Location:
                    var locationError = ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, "LocationVariable");
                    errors.AddRange(locationError);
                    break;
            }

            // The base checks run after the type-specific ones, which fixes the order of errors in
            // the result.
            var baseErrors = base.OnValidate(statement, sequence, state, statementInstance);
            errors.AddRange(baseErrors);

            return errors.ToArray();
        }
    }
}
