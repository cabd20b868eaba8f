/*
 * Validation error that records a statement identifier and sets a translated description filled
 * with the sequence name and the statement's Index.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class MissingOutputReferenceValidationError : StatementValidationError
    {
        #region Properties
        public string StatementIdentifier { get; private set; }
        #endregion

        #region Constructors
        public MissingOutputReferenceValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            string statementIdentifier) : base(languageService, sequence, state, instance)
        {
            // The identifier is kept only as a property and does not appear in the description
            // text, so callers that need it must read StatementIdentifier.
            StatementIdentifier = statementIdentifier;
            this.Description = string.Format(
                Translate("Code_MissingOutputReferenceValidationError"),
                sequence.Name,
                Index);
        }
        #endregion
    }
}
