/*
 * Abstract base for validation errors tied to one input argument. It passes the language service,
 * sequence, state and statement instance on to the statement error base, and it keeps the argument
 * definition so subclasses can read it when they build their description.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public abstract class InputArgumentValidationError : StatementValidationError
    {
        #region Properties
        public InputArgumentDefinition Argument { get; private set; }
        #endregion

        #region Constructors
        public InputArgumentValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance,
            InputArgumentDefinition argument) : base(languageService, sequence, state, instance)
        {
            Argument = argument;
        }
        #endregion
    }
}
