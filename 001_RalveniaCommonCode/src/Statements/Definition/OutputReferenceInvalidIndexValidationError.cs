/*
 * Validation error tied to an input argument's definition and instance, keyed by the invalid-index
 * translation. Both objects are stored for callers, and the translated description is filled from
 * the definition's display name, the sequence name and the statement's Index.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class OutputReferenceInvalidIndexValidationError : StatementValidationError
    {
        #region Properties
        public InputArgumentDefinition InputArgument { get; private set; }
        public InputArgumentInstance InputInstance { get; private set; }
        #endregion

        #region Constructors
        public OutputReferenceInvalidIndexValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            InputArgumentDefinition inputArgument,
            InputArgumentInstance inputInstance) : base(languageService, sequence, state, instance)
        {
            InputArgument = inputArgument;
            InputInstance = inputInstance;

            // Display name comes first, then the sequence name, which is the reverse of the
            // missing-argument errors. The translated text's placeholders have to follow this
            // order.
            this.Description = string.Format(
                Translate("Code_OutputReferenceInvalidIndexValidationError"),
                InputArgument.DisplayName,
                sequence.Name,
                Index);
        }
        #endregion
    }
}
