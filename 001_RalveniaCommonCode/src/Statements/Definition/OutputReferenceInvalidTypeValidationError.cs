/*
 * Validation error tied to an input argument's definition and instance, keyed by the invalid-type
 * translation. Apart from that key, it is built the same way as the invalid-index error: it stores
 * both objects and formats the display name, the sequence name and the Index.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class OutputReferenceInvalidTypeValidationError : StatementValidationError
    {
        #region Properties
        public InputArgumentDefinition InputArgument { get; private set; }
        public InputArgumentInstance InputInstance { get; private set; }
        #endregion

        #region Constructors
        public OutputReferenceInvalidTypeValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            InputArgumentDefinition inputArgument,
            InputArgumentInstance inputInstance) : base(languageService, sequence, state, instance)
        {
            InputArgument = inputArgument;
            // The instance is stored for callers only; the description below reads just the
            // definition's display name.
            InputInstance = inputInstance;

            this.Description = string.Format(
                Translate("Code_OutputReferenceInvalidTypeValidationError"),
                InputArgument.DisplayName,
                sequence.Name,
                Index);
        }
        #endregion
    }
}
