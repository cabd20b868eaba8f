namespace Ralvenia.Common.Code.DataTypes.Sequence.States
{
    using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Serialization;
    using Ralvenia.Common.Core.Util;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Class <see cref="SequenceState"/> defines a sequence state data type.
    /// </summary>
    [Serializable]
    public class SequenceState : DataTypeBase, ISequenceState
    {
        /// <summary>
        /// The language service.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// The log service.
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// The lock object.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// The instruction collection.
        /// </summary>
        private readonly List<StatementInstance> instructions;

        /// <summary>
        /// The user transition collection.
        /// </summary>
        private readonly List<IUserTransition> userTransitions;

        /// <summary>
        /// The success transition associated with this step.
        /// </summary>
        private IStateTransition successTransition;

        /// <summary>
        /// The error transition associated with this step.
        /// </summary>
        private IStateTransition errorTransition;

        /// <inheritdoc />
        [IgnoreDataMember]
        public IStateTransition SuccessTransition
        {
            // The success and error transitions are replaced only when the state is loaded; there
            // is no setter.
            get
            {
                return this.successTransition;
            }
        }

        /// <inheritdoc />
        [IgnoreDataMember]
        public IStateTransition ErrorTransition
        {
            get
            {
                return this.errorTransition;
            }
        }

        /// <inheritdoc />
        [IgnoreDataMember]
        public IUserTransition[] UserTransitions
        {
            get
            {
                IUserTransition[] transitions;
                // The list is copied under the lock, so callers get a snapshot that later edits do
                // not change.
                lock (this.lockObject)
                {
                    transitions = this.userTransitions.ToArray();
                }

                return transitions;
            }
        }

        /// <inheritdoc />
        [IgnoreDataMember]
        public StatementInstance[] Instructions
        {
            get
            {
                StatementInstance[] instructions;
                lock (this.lockObject)
                {
                    instructions = this.instructions.ToArray();
                }

                return instructions;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceState"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public SequenceState(
            ILanguageService languageService,
            ILogService logService)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;

            // Guards the instruction and transition lists; the change notifications are raised
            // outside the lock.
            this.lockObject = new object();
            this.instructions = new List<StatementInstance>();
            this.userTransitions = new List<IUserTransition>();

            this.successTransition = new DefaultTransition(languageService, logService);
            // Default names come from the language service, so they follow the current UI language
            // when the state is created.
            this.successTransition.Name = this.Translate("Code_DefaultTransition_Success");
            this.errorTransition = new DefaultTransition(languageService, logService);
            this.errorTransition.Name = this.Translate("Code_DefaultTransition_Error");

            // The two default transitions each forward their changes under their own property
            // name.
            this.successTransition.PropertyChanged += this.SuccessTransition_PropertyChanged;
            this.errorTransition.PropertyChanged += this.ErrorTransition_PropertyChanged;
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="statementInstance"/> is <c>null</c>.</exception>
        public void AddStatement(StatementInstance statementInstance)
        {
            lock (this.lockObject)
            {
                this.instructions.Add(statementInstance);
            }

            // Each added instruction is hooked so that edits inside it are reported as an
            // Instructions change.
            statementInstance.PropertyChanged += this.StatementInstance_PropertyChanged;
            this.OnPropertyChanged("Instructions");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="statementInstance"/> is <c>null</c>.</exception>
        public void RemoveStatement(StatementInstance statementInstance)
        {
            lock (this.lockObject)
            {
                this.instructions.Remove(statementInstance);
            }

            // Unhooking is needed so that a removed instruction no longer raises changes on this
            // state.
            statementInstance.PropertyChanged -= this.StatementInstance_PropertyChanged;
            this.OnPropertyChanged("Instructions");
        }

        /// <inheritdoc />
        public void MoveStatement(int oldIndex, int newIndex)
        {
            lock (this.lockObject)
            {
                // Move the instruction
                var statement = this.instructions[oldIndex];
                // The item is removed by value, not by index. newIndex is then applied to the
                // shortened list. For example, with [A,B,C], moving 0 to 2 gives [B,C,A].
                this.instructions.Remove(statement);
                this.instructions.Insert(newIndex, statement);
            }

            this.OnPropertyChanged("Instructions");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="statementInstance"/> is <c>null</c>.</exception>
        public void InsertStatement(int index, StatementInstance statementInstance)
        {
            lock (this.lockObject)
            {
                this.instructions.Insert(index, statementInstance);
            }

            statementInstance.PropertyChanged += this.StatementInstance_PropertyChanged;
            this.OnPropertyChanged("Instructions");
        }

        /// <inheritdoc />
        public void MoveUserTransition(int oldIndex, int newIndex)
        {
            lock (this.lockObject)
            {
                // Move the transition
                var transition = this.userTransitions[oldIndex];
                // As with instructions, newIndex counts in the list after the item has been taken
                // out.
                this.userTransitions.Remove(transition);
                this.userTransitions.Insert(newIndex, transition);
            }

            this.OnPropertyChanged("UserTransitions");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="transition"/> is <c>null</c>.</exception>
        public void AddUserTransition(IUserTransition transition)
        {
            lock (this.lockObject)
            {
                this.userTransitions.Add(transition);
            }

            // Each transition is hooked so that changes inside it are reported as a
            // UserTransitions change.
            transition.PropertyChanged += this.UserTransition_PropertyChanged;
            this.OnPropertyChanged("UserTransitions");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="transition"/> is <c>null</c>.</exception>
        public void RemoveUserTransition(IUserTransition transition)
        {
            lock (this.lockObject)
            {
                this.userTransitions.Remove(transition);
            }

            // Unhook so that a removed transition no longer notifies this state.
            transition.PropertyChanged -= this.UserTransition_PropertyChanged;
            this.OnPropertyChanged("UserTransitions");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="transition"/> is <c>null</c>.</exception>
        public void InsertUserTransition(int index, IUserTransition transition)
        {
            lock (this.lockObject)
            {
                this.userTransitions.Insert(index, transition);
            }

            transition.PropertyChanged += this.UserTransition_PropertyChanged;
            this.OnPropertyChanged("UserTransitions");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidOperationException">Serializing numerics with variable addresses is not supported.</exception>
        public override void OnSave(SerializationContainer container, string prefix = "")
        {
            // Store how many statements exist
            container.Add(prefix + "LineCount").Add("Value", this.instructions.Count);

            // Save all statements
            for (int i = 0; i < this.instructions.Count; i++)
            {
                // The keys are Line_0 to Line_(count-1) under the prefix; OnLoad rebuilds the same
                // names from LineCount.
                string name = prefix + "Line_" + StringUtils.ToString(i);
                // The lists are read here without taking the lock.
                this.instructions[i].Save(container, name, true);
            }

            // Store how many user transitions exist
            container.Add(prefix + "UserTransitionCount").Add("Value", this.userTransitions.Count);

            // Save all user transitions
            for (int i = 0; i < this.userTransitions.Count; i++)
            {
                string name = prefix + "UserTransition_" + StringUtils.ToString(i);
                // Each transition writes its own entries under its indexed prefix.
                this.userTransitions[i].Save(container, name);
            }

            // Save the transitions back
            this.successTransition.Save(container, prefix + "Success_Transition_");
            // These are saved last; OnLoad reads them back in the same order.
            this.errorTransition.Save(container, prefix + "Error_Transition_");
        }

        /// <inheritdoc />
        /// <exception cref="ArgumentNullException"><paramref name="container"/> is <c>null</c>.</exception>
        /// <exception cref="InvalidOperationException">Serializing numerics with variable addresses is not supported.</exception>
        public override void OnLoad(SerializationContainer container, string prefix = "")
        {
            // Load how many statements exist
            int count = container.GetProperty(prefix + "LineCount").GetAttribute<int>("Value");

            // Load all statements back
            for (int i = 0; i < count; i++)
            {
                string name = prefix + "Line_" + StringUtils.ToString(i);
                // Loaded instructions are appended to the existing list, which is not cleared
                // first, so loading into a state that already has instructions adds to them.
                var statement = StatementInstance.Load(this.languageService, this.logService, container, name);
                // Loaded instructions are hooked the same way as ones added through AddStatement.
                statement.PropertyChanged += this.StatementInstance_PropertyChanged;
                this.instructions.Add(statement);
            }

            // Load how many user transitions exist
            count = container.GetProperty(prefix + "UserTransitionCount").GetAttribute<int>("Value");

            // Load all user transitions back
            for (int i = 0; i < count; i++)
            {
                string name = prefix + "UserTransition_" + StringUtils.ToString(i);
                // The concrete transition type comes from the saved data, and the cast assumes it
                // is a user transition.
                var transition = (IUserTransition)Deserialize(this.languageService, this.logService, container, name);
                transition.PropertyChanged += this.UserTransition_PropertyChanged;
                this.userTransitions.Add(transition);
            }

            // Load the transitions back
            this.successTransition = (IStateTransition)Deserialize(this.languageService, this.logService, container, prefix + "Success_Transition_");
            this.errorTransition = (IStateTransition)Deserialize(this.languageService, this.logService, container, prefix + "Error_Transition_");

            // The new transitions are hooked here. The defaults they replace keep their handlers,
            // but they are no longer referenced by this state.
            this.successTransition.PropertyChanged += this.SuccessTransition_PropertyChanged;
            this.errorTransition.PropertyChanged += this.ErrorTransition_PropertyChanged;
        }

        /// <summary>
        /// Event handler for statement instance property changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void StatementInstance_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("Instructions");
        }

        /// <summary>
        /// Event handler for user transition property changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UserTransition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("UserTransitions");
        }

        /// <summary>
        /// Event handler for success transition property changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void SuccessTransition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("SuccessTransition");
        }

        /// <summary>
        /// Event handler for error transition property changed events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ErrorTransition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("ErrorTransition");
        }
    }
}
