/*
 * Validates move-to-touch instances. It keeps every error the base validator reports and adds a
 * reference check on TouchLocation only when RecordTouchPosition is set. This mirrors the
 * statement's visibility rule, so a hidden location raises no error.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Validators
{
    public class MoveToTouchValidator : StatementValidatorBase
    {
        private readonly ILanguageService languageService;

        public MoveToTouchValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var validationErrors = new List<ValidationError>();

            // Base errors come first in the returned array, followed by any reference errors.
            validationErrors.AddRange(base.OnValidate(statement, sequence, state, statementInstance));

            if (statementInstance.GetInputArgument<bool>(MoveToTouchStatement.Argument_RecordTouchPosition))
            {
                // The check is typed to GplLocationLink and reads TouchLocation through the
                // statement's public constant, so both classes always use the same key.
                var refineResults = ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, MoveToTouchStatement.Argument_TouchLocation);
                validationErrors.AddRange(refineResults);
            }

            return validationErrors.ToArray();
        }
    }
}
