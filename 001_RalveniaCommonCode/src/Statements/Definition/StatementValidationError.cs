/*
 * Abstract base for validation errors tied to one statement within a sequence state. It stores the
 * sequence, the state and the statement instance so that subclasses can build their description
 * text from them.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public abstract class StatementValidationError : ValidationError
    {
        public GplSequence Sequence { get; private set; }
        public ISequenceState State { get; private set; }
        public StatementInstance Instance { get; private set; }
        /// <summary>
        /// One-based position of the instance in the state's instruction array, found with
        /// Array.IndexOf. The third entry gives 3, and an instance that is not in the array gives 0
        /// because IndexOf returns -1.
        /// </summary>
        public int Index => Array.IndexOf(State.Instructions, Instance) + 1;

        protected StatementValidationError(
            ILanguageService languageService,
            GplSequence sequence,
            ISequenceState state,
            StatementInstance instance)
                : base(languageService)
        {
            Sequence = sequence;
            State = state;
            Instance = instance;
        }
    }
}
