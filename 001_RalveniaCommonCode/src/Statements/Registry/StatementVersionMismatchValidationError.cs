namespace Ralvenia.Common.Code.Statements.Registry
{
    using Core.Extensions;
    using Core.Language;
    using DataTypes.Sequence;
    using DataTypes.Sequence.States;
    using Definition;
    using Instances;

    public class StatementVersionMismatchValidationError : StatementValidationError
    {
        public StatementVersionMismatchValidationError(ILanguageService languageService, GplSequence sequence, ISequenceState state, StatementInstance instance) : base(languageService, sequence, state, instance)
        {
            // The placeholders, in order, are sequence name, step index and statement identifier.
            Description = Translate("Code_StatementVersionMismatchValidationError").Format(sequence.Name, Index, instance.StatementIdentifier);
        }
    }
}
