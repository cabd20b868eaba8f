/*
 * Validation error for a required input argument that has no value. Its text is a translated
 * format string filled with the sequence name, the argument's display name and the base class's
 * Index.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class InputArgumentMissingValidationError : InputArgumentValidationError
    {
        #region Constructors
        public InputArgumentMissingValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            InputArgumentDefinition argument) : base(languageService, sequence, state, instance, argument)
        {
            // Argument already holds a value here because the base constructor runs before this
            // body.
            Description = string.Format(
                Translate("Code_InputArgumentMissingValidationError"),
                sequence.Name,
                Argument.DisplayName,
                Index);
        }
        #endregion
    }
}
