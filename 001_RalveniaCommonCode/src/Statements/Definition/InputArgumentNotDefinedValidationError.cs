/*
 * Validation error whose translated description is filled with the state's name, the argument's
 * display name and the statement's Index. It differs from the missing-argument error only by using
 * the state name where that error uses the sequence name.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition.Inputs
{
    public class InputArgumentNotDefinedValidationError : InputArgumentValidationError
    {
        #region Constructors
        public InputArgumentNotDefinedValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            InputArgumentDefinition argument) : base(languageService, sequence, state, instance, argument)
        {
            Description = string.Format(
                Translate("Code_InputArgumentNotDefinedValidationError"),
                state.Name,
                Argument.DisplayName,
                Index);
        }
        #endregion
    }
}
