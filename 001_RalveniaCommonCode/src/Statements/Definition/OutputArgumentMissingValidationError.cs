/*
 * Validation error tied to one output argument definition. It keeps that definition and fills a
 * translated description with the sequence name, the output's display name and the statement's
 * Index.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class OutputArgumentMissingValidationError : StatementValidationError
    {
        #region Properties
        public OutputArgumentDefinition Argument { get; private set; }
        #endregion

        #region Constructors
        public OutputArgumentMissingValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            OutputArgumentDefinition argument) : base(languageService, sequence, state, instance)
        {
            // This must be assigned before the description is built, because the format call reads
            // Argument.DisplayName; reversing the two steps would throw on a null reference.
            Argument = argument;
            Description = string.Format(
                Translate("Code_OutputArgumentMissingValidationError"),
                sequence.Name,
                Argument.DisplayName,
                Index);
        }
        #endregion
    }
}
