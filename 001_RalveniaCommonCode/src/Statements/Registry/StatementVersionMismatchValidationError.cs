/*
 * Builds the validation error for a statement version mismatch: the base records the sequence,
 * state and instance, then Description fills the translated template with the sequence name, Index
 * and the instance's statement identifier.
 */
namespace Ralvenia.Common.Code.Statements.Registry
{
    using Core.Language;
    using DataTypes.Sequence;
    using DataTypes.Sequence.States;
    using Definition;
    using Instances;

    public class StatementVersionMismatchValidationError : StatementValidationError
    {
        public StatementVersionMismatchValidationError(ILanguageService languageService, GplSequence sequence, ISequenceState state, StatementInstance instance) : base(languageService, sequence, state, instance)
        {
            Description = string.Format(Translate("Code_StatementVersionMismatchValidationError"), sequence.Name, Index, instance.StatementIdentifier);
        }
    }
}
