using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;

namespace Ralvenia.Common.Code.DataTypes.Interpreter
{
    /// <summary>
    /// Runtime view of one sequence: which state the controller is executing (or paused in) and
    /// which statements carry a breakpoint. Statements and program lines are joined through the
    /// sequence's segment map, which is replaced only when the program is generated.
    /// </summary>
    public class SequenceRuntimeInformation : PropertyNotifierBase
    {
        #region - Members -

        private readonly GplProject project;
        private readonly GplSequence sequence;
        private readonly ExecutionState executionState;

        private string gplFileName;
        private ISequenceState runningState;
        private ISequenceState errorState;
        private bool isPaused;

        #endregion

        #region - Properties -

        /// <summary>
        /// The state holding the line a thread of this program executes, or null.
        /// </summary>
        public ISequenceState RunningState
        {
            get => runningState;
            private set => UpdateValue(value, ref runningState);
        }

        /// <summary>
        /// The state holding the line a thread of this program stopped on with an error, or null.
        /// </summary>
        public ISequenceState ErrorState
        {
            get => errorState;
            private set => UpdateValue(value, ref errorState);
        }

        /// <summary>
        /// True when the thread in RunningState is paused.
        /// </summary>
        public bool IsPaused
        {
            get => isPaused;
            private set => UpdateValue(value, ref isPaused);
        }

        /// <summary>
        /// Statements whose first program line holds a breakpoint.
        /// </summary>
        public IEnumerable<StatementInstance> InstructionsWithBreakpoints
        {
            get
            {
                var lines = executionState.Breakpoints
                    .Where(b => string.Compare(b.ProjectName, project.Name, true) == 0 && string.Compare(b.FileName, gplFileName, true) == 0)
                    .Select(b => b.FileLine).ToArray();
                var map = sequence.SegmentMap;

                return sequence.States.SelectMany(s => s.Instructions)
                    .Where(i => map != null && map.GetSegmentLines(i.Identifier, out int start, out _) && lines.Contains(start))
                    .ToArray();
            }
        }

        #endregion

        #region - Constructor -

        public SequenceRuntimeInformation(ILanguageService languageService, ILogService logService, IGplNameService gplNameService, GplProject project,
            GplSequence sequence, ControllerHelper controllerHelper, ExecutionState executionState, Func<bool> isInSyncChecker)
            : base(languageService, logService)
        {
            this.project = project;
            this.sequence = sequence;
            this.executionState = executionState;

            // The generated program is named after the sequence until the file monitor reports it.
            gplFileName = sequence.Name + ".gpl";

            executionState.PropertyChanged += ExecutionState_PropertyChanged;
        }

        #endregion

        #region - Public Methods -

        /// <summary>
        /// Sets the program breakpoints of this sequence to the first line of each given statement;
        /// statements without a segment are skipped.
        /// </summary>
        public void SetInstructionsBreakpoint(IEnumerable<StatementInstance> instructions)
        {
            var map = sequence.SegmentMap;
            if (map == null)
            {
                return;
            }

            var lines = new List<int>();
            foreach (var instruction in instructions)
            {
                if (map.GetSegmentLines(instruction.Identifier, out int start, out _))
                {
                    lines.Add(start);
                }
            }

            executionState.SetBreakpoints(project.Name, gplFileName, lines.ToArray());
            OnPropertyChanged(nameof(InstructionsWithBreakpoints));
        }

        /// <summary>
        /// Reads the controller threads: RunningState and IsPaused come from the first thread whose
        /// stack holds a line of this program, ErrorState from the first one stopped with an error.
        /// Runs on the background monitor.
        /// </summary>
        public void PollExecutionState(bool isRunning, string gplFileName, ThreadExecutionState threads)
        {
            if (!string.IsNullOrEmpty(gplFileName))
            {
                this.gplFileName = gplFileName;
            }

            if (!isRunning)
            {
                Clear();
                return;
            }

            ISequenceState state = null;
            ISequenceState error = null;
            var paused = false;
            var segmentStates = sequence.SegmentMap?.SegmentStates ?? new GplSegmentState[0];

            foreach (var threadName in threads.ThreadNames)
            {
                var status = threads.GetThreadState(threadName);
                var stack = threads.GetThreadStack(threadName);
                // Frame 0 is the line being executed, deeper frames are return points of calls still
                // in progress (a statement's routine in Resource.gpl): the first frame in this
                // project and program gives the line.
                var frame = Enumerable.Range(0, stack?.objProjectName?.Length ?? 0).FirstOrDefault(i => string.Compare(stack.objProjectName[i], project.Name, true) == 0
                    && string.Compare(stack.objFileName[i], this.gplFileName, true) == 0, -1);
                if (status == GplThreadState.Idle || frame < 0)
                {
                    continue;
                }

                var lineNumber = stack.objFileLine[frame];
                var segment = segmentStates.FirstOrDefault(s => lineNumber >= s.StartLineNumber && lineNumber <= s.EndLineNumber);
                var threadState = segment == null ? null : sequence.States.FirstOrDefault(s => string.Compare(s.Name, segment.Name, true) == 0);
                if (status == GplThreadState.ThreadError)
                {
                    error = error ?? threadState;
                }
                else if (state == null && threadState != null)
                {
                    state = threadState;
                    paused = status == GplThreadState.Paused;
                }
            }

            RunningState = state;
            ErrorState = error;
            IsPaused = paused;
        }

        /// <summary>
        /// Forgets the running and error states, e.g. when the project stops.
        /// </summary>
        public void Clear()
        {
            RunningState = null;
            ErrorState = null;
            IsPaused = false;
        }

        /// <summary>
        /// Refreshes the breakpoint display along with the command states.
        /// </summary>
        public void UpdateCommandStates()
        {
            OnPropertyChanged(nameof(InstructionsWithBreakpoints));
        }

        #endregion

        #region - Event Handlers -

        private void ExecutionState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ExecutionState.Breakpoints))
            {
                OnPropertyChanged(nameof(InstructionsWithBreakpoints));
            }
        }

        #endregion
    }
}
