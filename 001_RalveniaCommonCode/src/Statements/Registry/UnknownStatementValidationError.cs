/*
 * Validation error for an instance whose statement is not known; its message names the sequence,
 * the instance's Index and a readable statement name.
 */
namespace Ralvenia.Common.Code.Statements.Registry
{
    using Core.Language;
    using DataTypes.Sequence;
    using DataTypes.Sequence.States;
    using Definition;
    using Instances;

    public class UnknownStatementValidationError : StatementValidationError
    {
        public UnknownStatementValidationError(ILanguageService languageService, GplSequence sequence, ISequenceState state, StatementInstance instance) : base(languageService, sequence, state, instance)
        {
            // With a display name the text reads "Name [Identifier]"; a null or empty display name
            // falls back to the bare identifier.
            var statementName = string.IsNullOrEmpty(instance.StatementDisplayName) ? instance.StatementIdentifier : $"{instance.StatementDisplayName} [{instance.StatementIdentifier}]";
            Description = string.Format(Translate("Code_UnknownStatementValidationError"), sequence.Name, Index, statementName);
        }
    }
}
