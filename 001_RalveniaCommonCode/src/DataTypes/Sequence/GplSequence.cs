/*
 * Holds an ordered list of sequence states together with a segment map and a graph layout string,
 * and writes them to and reads them from a SerializationContainer. A new sequence starts with
 * three states (initialize, run and error) whose success and error transitions point at one
 * another. When a state is added, each of its transitions is resolved by looking up its TargetName
 * among the states in the list. When a state is removed, any transition still pointing at it is
 * set to null. Adding, removing, moving or inserting a state raises a States change notification,
 * and so does any property change of a member state.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Sequence
{
    public class GplSequence : DataTypeBase
    {
        /// <summary>
        /// New sequences get this value in the constructor; OnLoad replaces it with the stored
        /// version, or with 1 when none is stored.
        /// </summary>
        public const int CurrentVersion = 2;

        private readonly ILanguageService languageService;
        private readonly ILogService logService;

        /// <summary>
        /// Guards the states list in AddState, RemoveState, MoveState, InsertState and the States
        /// getter.
        /// </summary>
        private readonly object lockObject;
        private readonly List<ISequenceState> states;
        private GplSegmentMap segmentMap;
        private string graphLayout;
        private int version;

        public int Version
        {
            get => version;
            set => UpdateValue(value, ref version, nameof(Version));
        }

        public ISequenceState[] States
        {
            get
            {
                lock (lockObject)
                {
                    // Returns a copy, so callers can enumerate it while states are added or
                    // removed; RemoveState and Initialize loop over this snapshot.
                    return states.ToArray();
                }
            }
        }

        public GplSegmentMap SegmentMap
        {
            get => segmentMap;
            set => UpdateValue(value, ref segmentMap, nameof(SegmentMap));
        }

        public string GraphLayout
        {
            get => graphLayout;
            set => UpdateValue(value, ref graphLayout, nameof(GraphLayout));
        }

        public GplSequence(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;

            lockObject = new object();
            states = new List<ISequenceState>();
            Version = CurrentVersion;

            // Runs after the list and lock exist, because AddState uses both.
            InitializeDefaultStates();
        }

        public void AddState(ISequenceState state)
        {
            lock (lockObject)
            {
                states.Add(state);
            }

            // Transitions are resolved after the state is in the list, so a transition whose
            // TargetName is the state's own name resolves to the state itself; a name with no
            // match leaves Target null.
            InitializeTransitions(state.SuccessTransition, state.ErrorTransition);
            InitializeTransitions(state.UserTransitions);

            // Any property change on the state is forwarded as a change of States through
            // State_PropertyChanged.
            state.PropertyChanged += State_PropertyChanged;

            OnPropertyChanged(nameof(States));
        }

        public void RemoveState(ISequenceState state)
        {
            lock (lockObject)
            {
                states.Remove(state);
            }

            // The state is already out of the list, so only the remaining states are checked; the
            // removed state's own transitions keep their targets.
            foreach (var s in States)
            {
                ClearTransitionReferences(state, s.SuccessTransition, s.ErrorTransition);
                ClearTransitionReferences(state, s.UserTransitions);
            }

            state.PropertyChanged -= State_PropertyChanged;

            OnPropertyChanged(nameof(States));
        }

        /// <summary>
        /// The state is removed first and then inserted, so newIndex counts positions after the
        /// removal: for [A, B, C], MoveState(0, 2) gives [B, C] and then [B, C, A]. An invalid
        /// oldIndex throws from the list indexer.
        /// </summary>
        public void MoveState(int oldIndex, int newIndex)
        {
            lock (lockObject)
            {
                var state = states[oldIndex];

                states.Remove(state);
                states.Insert(newIndex, state);
            }

            OnPropertyChanged(nameof(States));
        }

        public void InsertState(int index, ISequenceState state)
        {
            lock (lockObject)
            {
                // Unlike AddState, this does not resolve the state's transitions, so their targets
                // stay as they are.
                states.Insert(index, state);
            }

            state.PropertyChanged += State_PropertyChanged;

            OnPropertyChanged(nameof(States));
        }

        public override void OnSave(SerializationContainer container, string prefix = "")
        {
            // Saving version.
            container.Add($"{prefix}Version").Add("Value", Version);

            // Saving states.
            container.Add($"{prefix}StatesCount").Add("Value", states.Count);
            for (var i = 0; i < states.Count; i++)
            {
                // Each state is stored under keys prefix + "State_" + index, matching the ids
                // OnLoad rebuilds from StatesCount.
                var id = $"{prefix}State_{StringUtils.ToString(i)}";
                // Each state must also implement IDataTypeBase; otherwise the cast throws
                // InvalidCastException.
                var state = (IDataTypeBase)states[i];

                // Type information is written under the same id as the state, and OnLoad passes
                // that id to Deserialize.
                SaveTypeInformation(state, container, id);
                state.OnSave(container, id);
            }

            // Saving segment map.
            if (SegmentMap != null)
            {
                // The segment map and graph layout keys do not use the prefix, unlike Version and
                // the states.
                var property = container.Add(nameof(SegmentMap));
                SegmentMap.OnSave(property);
            }

            // Saving graph layout if it exists.
            if (graphLayout != null)
            {
                container.Add(nameof(GraphLayout)).Add("Value", GraphLayout);
            }
        }

        public override void OnLoad(SerializationContainer container, string prefix = "")
        {
            // For backwards compatibility.
            // If Version is not found, it is then assumed to be version 1.
            var vProperty = container.GetProperty($"{prefix}Version");
            // For example, a container saved with no Version entry loads as version 1.
            Version = vProperty == null ? 1 : vProperty.GetAttribute<int>("Value");

            // Removes the constructor's default states, so that only the loaded states remain.
            states.Clear();

            // Loading states.
            var stateCount = container.GetProperty($"{prefix}StatesCount").GetAttribute<int>("Value");
            for (var i = 0; i < stateCount; i++)
            {
                var id = $"{prefix}State_{StringUtils.ToString(i)}";

                var state = (ISequenceState)Deserialize(languageService, logService, container, id);
                // Loaded states are subscribed as AddState would do, but their transitions are not
                // resolved here; Initialize resolves them by name once all states are in the list.
                state.PropertyChanged += State_PropertyChanged;

                states.Add(state);
            }

            // Loading segment map.
            var smProperty = container.GetProperty(nameof(SegmentMap));
            if (smProperty != null)
            {
                // A new map is created only when one is stored; otherwise the current SegmentMap
                // is kept, and GraphLayout below works the same way.
                SegmentMap = new GplSegmentMap();
                SegmentMap.OnLoad(smProperty);
            }

            // Loading graph layout if it exists.
            var glProperty = container.GetProperty(nameof(GraphLayout));
            if (glProperty != null)
            {
                GraphLayout = glProperty.GetAttribute<string>("Value");
            }
        }

        protected override void Initialize()
        {
            // Resolves every transition of every state against the full list, so a state's
            // transition can point at a state that appears later in the list.
            foreach (var state in States)
            {
                InitializeTransitions(state.SuccessTransition, state.ErrorTransition);
                InitializeTransitions(state.UserTransitions);
            }
        }
        private void InitializeDefaultStates()
        {
            var initializeState = new SequenceState(languageService, logService);
            // State names come from the language service, so the default names depend on the
            // active language.
            initializeState.Name = Translate("Code_DefaultState_Initialize");

            AddState(initializeState);

            var runState = new SequenceState(languageService, logService);
            runState.Name = Translate("Code_DefaultState_Run");

            AddState(runState);

            var errorState = new SequenceState(languageService, logService);
            errorState.Name = Translate("Code_DefaultState_Error");

            AddState(errorState);

            // Error -> Init
            errorState.SuccessTransition.Target = initializeState;
            // DisplaySource and DisplaySink take a SequenceStateDisplayModel position for each end
            // of the transition.
            errorState.SuccessTransition.DisplaySource = SequenceStateDisplayModel.Top;
            errorState.SuccessTransition.DisplaySink = SequenceStateDisplayModel.Bottom;

            // Error -> Error
            errorState.ErrorTransition.Target = errorState;
            errorState.ErrorTransition.DisplaySource = SequenceStateDisplayModel.Left;
            errorState.ErrorTransition.DisplaySink = SequenceStateDisplayModel.Left;

            // Init -> Run
            initializeState.SuccessTransition.Target = runState;
            initializeState.SuccessTransition.DisplaySource = SequenceStateDisplayModel.Top;
            initializeState.SuccessTransition.DisplaySink = SequenceStateDisplayModel.Top;

            // Init -> Error
            initializeState.ErrorTransition.Target = errorState;
            initializeState.ErrorTransition.DisplaySource = SequenceStateDisplayModel.Right;
            initializeState.ErrorTransition.DisplaySink = SequenceStateDisplayModel.Center;

            // Run -> Run
            runState.SuccessTransition.Target = runState;
            runState.SuccessTransition.DisplaySource = SequenceStateDisplayModel.Left;
            runState.SuccessTransition.DisplaySink = SequenceStateDisplayModel.Left;

            // Run -> Error
            runState.ErrorTransition.Target = errorState;
            runState.ErrorTransition.DisplaySource = SequenceStateDisplayModel.Center;
            runState.ErrorTransition.DisplaySink = SequenceStateDisplayModel.Bottom;
        }

        private void InitializeTransitions(params IStateTransition[] transitions)
        {
            foreach (var transition in transitions)
            {
                // Matching is exact and case-sensitive. With duplicate names the first state in
                // the list wins, and no match sets Target to null.
                transition.Target = States.FirstOrDefault(s => s.Name == transition.TargetName);
            }
        }

        private void ClearTransitionReferences(ISequenceState state, params IStateTransition[] transitions)
        {
            foreach (var transition in transitions)
            {
                // For interface types, == compares references, so only transitions that point at
                // this exact instance are cleared.
                if (transition.Target == state)
                {
                    transition.Target = null;
                }
            }
        }

        private void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every property change of a state is reported as a change of States, whatever the
            // property.
            OnPropertyChanged(nameof(States));
        }
    }
}
