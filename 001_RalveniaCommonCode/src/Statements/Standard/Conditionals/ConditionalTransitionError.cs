#region Using Directives

using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    /// <summary>
    /// The ConditionalTransitionError class is used to report that a conditional transition is not configured correctly.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidationError">the StatementValidationError class</seealso>
    public class ConditionalTransitionError : StatementValidationError
    {
        /// <summary>
        /// The state transition causing the validation error.
        /// </summary>
        public IStateTransition Transition
        {
            get;
            private set;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="ConditionalTransitionError"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        /// <param name="sequence">The <see cref="GplSequence"/> instance used to create this statement instance.</param>
        /// <param name="state">The state that contains the validation error.</param>
        /// <param name="transition">The transition instance that caused the validation error.</param>
        public ConditionalTransitionError(ILanguageService languageService, GplSequence sequence, ISequenceState state, IStateTransition transition)
            : base(languageService, sequence, state, null)
        {
            // The base is given a null instance because the error belongs to a transition and not
            // to a statement. For that reason the description uses the transition name instead of
            // an index.
            Transition = transition;
            Description = string.Format(Translate("Code_ConditionalTransitionError"), sequence.Name, transition.Name);
        }
    }
}
