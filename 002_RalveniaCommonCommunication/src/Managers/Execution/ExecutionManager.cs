using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Execution
{
    /// <summary>
    /// Runs, stops and debugs projects on the controller. While enabled and connected it polls
    /// the threads and their stacks into <see cref="ExecutionState"/>.
    /// </summary>
    public class ExecutionManager : ManagerControllerBase
    {
        #region Members

        /// <summary>Poll period of the thread state (ms).</summary>
        private const int PollInterval = 500;

        /// <summary>
        /// Calls UpdateExecutionState every PollInterval ms; it runs only between Start and Stop,
        /// which follow enable and connection state.
        /// </summary>
        private readonly BackgroundMonitor monitor;
        private ThreadExecutionState executionState = new ThreadExecutionState();
        /// <summary>
        /// Starts empty rather than null, so FindBreakpoint and the removed list in ReadBreakpoints
        /// work before the first read.
        /// </summary>
        private BreakpointInfo[] breakpoints = new BreakpointInfo[0];
        private BreakpointExecutionMode breakpointExecutionMode = BreakpointExecutionMode.Standard;

        #endregion

        #region Events

        /// <summary>Raised after a compile with the project's name and the errors of the reply; none when it compiled.</summary>
        public event Action<string, ProjectCompilationError[]> ProjectCompiled;

        /// <summary>Raised when a read finds breakpoints added to (first) or removed from (second) the controller.</summary>
        public event Action<BreakpointInfo[], BreakpointInfo[]> BreakpointsChanged;

        #endregion

        #region Properties

        /// <summary>The threads and stacks of the last poll.</summary>
        public ThreadExecutionState ExecutionState => this.executionState;

        /// <summary>The breakpoints the controller holds, as last read.</summary>
        public BreakpointInfo[] Breakpoints => this.breakpoints;

        /// <summary>Whether a run breaks on no exception (Standard), on listed codes (Custom) or on any (Any).</summary>
        public BreakpointExecutionMode BreakpointExecutionMode => this.breakpointExecutionMode;

        /// <summary>The exception codes a Custom run breaks on.</summary>
        public int[] BreakOnExceptionCodes => this.Controller.IsActive ? this.Controller.DebugTraceInfo.BreakExceptionCodes : new int[0];

        /// <summary>True while any thread runs or is paused.</summary>
        public bool AnyProjectsExecuting => this.ThreadStates().Any(s => s.Value != GplThreadState.Idle);

        #endregion

        #region Constructor

        public ExecutionManager(ILanguageService languageService, ILogService logService, ControllerHelper controller)
            : base(languageService, logService, controller, nameof(ExecutionManager), true)
        {
            this.monitor = new BackgroundMonitor(logService, this.UpdateExecutionState);
            this.monitor.Interval = PollInterval;
        }

        #endregion

        #region Project State

        /// <summary>
        /// True if any thread of the project runs. A project with no threads is not running.
        /// </summary>
        public bool IsProjectRunning(string projectName) => this.ProjectStates(projectName).Any(s => s == GplThreadState.Running);

        /// <summary>
        /// A thread stopped by an error counts as paused.
        /// </summary>
        public bool IsProjectPaused(string projectName) => this.ProjectStates(projectName).Any(s => s == GplThreadState.Paused || s == GplThreadState.ThreadError);

        /// <summary>
        /// All over no threads is true, so a project without threads counts as idle.
        /// </summary>
        public bool IsProjectIdle(string projectName) => this.ProjectStates(projectName).All(s => s == GplThreadState.Idle);

        #endregion

        #region Execution

        /// <summary>Starts a project; with <paramref name="startWithBreak"/> it stops at its first line.</summary>
        public void RunProject(string projectName, bool startWithBreak)
        {
            // The mode is read when the call is made, so a later SetBreakpointMode does not change
            // a run already queued. Custom and Any both pass true; which codes break in Custom is
            // set through DebugTraceInfo.
            bool breakOnException = this.breakpointExecutionMode != BreakpointExecutionMode.Standard;
            this.BeginInvoke(() =>
            {
                if (startWithBreak)
                    this.Controller.Handle.RunProject(projectName, string.Empty, true, false, 0, false, breakOnException);
                else
                    this.Controller.Handle.RunProject(projectName, breakOnException);
                // Polls at once so the new state shows without waiting up to PollInterval for the
                // monitor.
                this.UpdateExecutionState();
            });
        }

        /// <summary>Stops every thread of the project.</summary>
        public void StopProject(string projectName)
        {
            this.BeginInvoke(() =>
            {
                // Threads come from the last poll, so a thread started after that poll is not
                // stopped here.
                foreach (string thread in this.ProjectThreads(projectName))
                    this.Controller.Handle.ThreadStop(thread);
                this.UpdateExecutionState();
            });
        }

        /// <summary>Stops every thread of every project.</summary>
        public void StopExecution()
        {
            this.BeginInvoke(() =>
            {
                this.Controller.Handle.ThreadStopAll();
                this.UpdateExecutionState();
            });
        }

        /// <summary>
        /// Compiles the project and hands on the errors its reply lists. A failed compile whose
        /// reply lists none is one error holding the controller's status.
        /// </summary>
        public void CompileProject(string projectName)
        {
            this.BeginInvoke(() =>
            {
                CmdStatus status = this.Controller.Handle.CompileProject(projectName);
                ProjectCompilationError[] errors = ProjectCompilationError.ParseResults(projectName, status.objResults);
                if (status.objStatusCode < 0 && errors.Length == 0)
                    errors = new[] { new ProjectCompilationError(projectName, string.Empty, 0, status.objStatusCode, status.objStatusDesc) };
                this.ProjectCompiled?.Invoke(projectName, errors);
            });
        }

        public void PauseThread(string threadName) => this.BeginInvoke(() => this.Controller.Handle.ThreadBreak(threadName));

        public void ResumeThread(string threadName)
        {
            bool breakOnException = this.breakpointExecutionMode != BreakpointExecutionMode.Standard;
            this.BeginInvoke(() => this.Controller.Handle.ThreadContinue(threadName, false, breakOnException));
        }

        public void Step(string threadName, StepFlags stepFlags)
        {
            bool breakOnException = this.breakpointExecutionMode != BreakpointExecutionMode.Standard;
            this.BeginInvoke(() => this.Controller.Handle.ThreadStep(threadName, stepFlags, false, breakOnException));
        }

        /// <summary>Moves a paused thread to another line of its current procedure.</summary>
        public void GotoThreadLine(string threadName, int lineNumber) => this.BeginInvoke(() => this.Controller.Handle.ThreadSet(threadName, lineNumber, false));

        #endregion

        #region Breakpoints

        public void SetBreakpointMode(BreakpointExecutionMode mode, int[] exceptionCodes)
        {
            // Codes are sent only for Custom. Standard and Any leave the controller's code list as
            // it was.
            this.UpdateValue(mode, ref this.breakpointExecutionMode, nameof(BreakpointExecutionMode));
            if (mode == BreakpointExecutionMode.Custom)
                this.BeginInvoke(() => this.Controller.DebugTraceInfo.BreakExceptionCodes = exceptionCodes);
        }

        public void ToggleBreakpoint(string projectName, string fileName, int lineNumber)
        {
            this.BeginInvoke(() =>
            {
                // Whether to clear or set is decided from the list of the last read, not by asking
                // the controller.
                if (this.FindBreakpoint(projectName, fileName, lineNumber) != null)
                    this.Controller.Handle.BreakPointClear(projectName, fileName, lineNumber);
                else
                    this.Controller.Handle.BreakPointSet(projectName, fileName, lineNumber);
                // Reads again so Breakpoints and BreakpointsChanged reflect the change.
                this.ReadBreakpoints();
            });
        }

        /// <summary>Makes the controller's breakpoints of one file exactly the given lines.</summary>
        public void SetBreakpoints(string projectName, string fileName, int[] lineNumbers)
        {
            this.BeginInvoke(() =>
            {
                this.SetFileBreakpoints(projectName, fileName, lineNumbers);
                this.ReadBreakpoints();
            });
        }

        /// <summary>Sets the breakpoints of several files of a project (file name to lines).</summary>
        public void ApplyBreakpoints(string projectName, Dictionary<string, int[]> fileBreakpointLines)
        {
            this.BeginInvoke(() =>
            {
                foreach (var pair in fileBreakpointLines)
                    this.SetFileBreakpoints(projectName, pair.Key, pair.Value);
                this.ReadBreakpoints();
            });
        }

        public void ClearAllBreakpoints()
        {
            this.BeginInvoke(() =>
            {
                // Clears those of the last read. The array is not replaced until ReadBreakpoints
                // below, so the loop is not disturbed.
                foreach (var bp in this.breakpoints)
                    this.Controller.Handle.BreakPointClear(bp.ProjectName, bp.FileName, bp.FileLine);
                this.ReadBreakpoints();
            });
        }

        public void RefreshBreakpoints() => this.BeginInvoke(this.ReadBreakpoints);

        #endregion

        #region LifeCycle

        protected override void OnEnable()
        {
            // Subscribes before the check, so a connection made after the check still starts the
            // monitor.
            this.Controller.ConnectionStateChanged += this.Controller_ConnectionStateChanged;
            if (this.Controller.IsActive)
                this.monitor.Start();
        }

        protected override void OnDisable()
        {
            this.Controller.ConnectionStateChanged -= this.Controller_ConnectionStateChanged;
            this.monitor.Stop();
        }

        #endregion

        #region Private Methods

        private void Controller_ConnectionStateChanged(bool isConnected)
        {
            if (isConnected)
            {
                this.monitor.Start();
            }
            else
            {
                this.monitor.Stop();
                // An empty state makes the project queries report idle while disconnected.
                this.executionState = new ThreadExecutionState();
                this.OnPropertyChanged(nameof(ExecutionState));
            }
        }

        /// <summary>Reads every thread and the stack of each thread that is not idle.</summary>
        private void UpdateExecutionState()
        {
            // The monitor tick or a queued action can run after a disconnect; nothing is read
            // then.
            if (!this.Controller.IsActive)
                return;

            var state = new ThreadExecutionState();
            // A null reply is taken as no threads.
            foreach (ThreadStatusObj thread in this.Controller.Handle.ThreadShowAll() ?? new ThreadStatusObj[0])
            {
                // Idle threads get no stack read and are stored with a null stack.
                StackObj stack = thread.objThreadState == GplThreadState.Idle ? null : this.Controller.Handle.StackShow(thread.objThreadName, 0);
                state.Associate(thread, stack);
            }
            // The state is built in a local and swapped in by one assignment, so readers see
            // either the old or the new poll, never a mix.
            this.executionState = state;
            this.OnPropertyChanged(nameof(ExecutionState));
            this.OnPropertyChanged(nameof(AnyProjectsExecuting));
        }

        private Dictionary<string, GplThreadState> ThreadStates()
        {
            // Takes one reference so every lookup below uses the same poll even if a new one
            // replaces the field.
            var state = this.executionState;
            // Distinct because ToDictionary throws on a repeated key.
            return state.ThreadNames.Distinct().ToDictionary(t => t, t => state.GetThreadState(t));
        }

        private IEnumerable<string> ProjectThreads(string projectName)
        {
            var state = this.executionState;
            foreach (string thread in state.ThreadNames)
            {
                state.GetThreadSource(thread, out string project, out _, out _);
                // Project names are compared without regard to case.
                if (string.Compare(project, projectName, true) == 0)
                    yield return thread;
            }
        }

        private IEnumerable<GplThreadState> ProjectStates(string projectName)
        {
            var state = this.executionState;
            // ToArray runs the lazy thread list now, so the result does not change with later
            // polls.
            return this.ProjectThreads(projectName).Select(t => state.GetThreadState(t)).ToArray();
        }

        private BreakpointInfo FindBreakpoint(string projectName, string fileName, int lineNumber)
        {
            // Project and file match without regard to case; the line must match exactly.
            return this.breakpoints.FirstOrDefault(b => string.Compare(b.ProjectName, projectName, true) == 0
                && string.Compare(b.FileName, fileName, true) == 0 && b.FileLine == lineNumber);
        }

        private void SetFileBreakpoints(string projectName, string fileName, int[] lineNumbers)
        {
            // Reads first so the clear and set decisions use the controller's current list.
            this.ReadBreakpoints();
            foreach (var bp in this.breakpoints.Where(b => string.Compare(b.ProjectName, projectName, true) == 0
                && string.Compare(b.FileName, fileName, true) == 0 && !lineNumbers.Contains(b.FileLine)))
            {
                this.Controller.Handle.BreakPointClear(projectName, fileName, bp.FileLine);
            }
            foreach (int line in lineNumbers.Distinct().Where(l => this.FindBreakpoint(projectName, fileName, l) == null))
            {
                this.Controller.Handle.BreakPointSet(projectName, fileName, line);
            }
        }

        private void ReadBreakpoints()
        {
            BreakPointObj read = this.Controller.Handle.BreakPointShow();
            var list = new List<BreakpointInfo>();
            // A null number array means no breakpoints. The other arrays are indexed by the same
            // position.
            for (int i = 0; read.objBreakNumber != null && i < read.objBreakNumber.Length; i++)
            {
                list.Add(new BreakpointInfo
                {
                    BreakNumber = read.objBreakNumber[i],
                    ProjectName = read.objProjectName[i],
                    ProcessName = read.ObjProcessName[i],
                    ProcessLine = read.ObjProcessLine[i],
                    FileName = read.ObjFileName[i],
                    FileLine = read.ObjFileLine[i],
                    HitCount = read.ObjHitCount[i],
                });
            }
            // The order matters. Added is found against the old list before it is replaced, and
            // removed against the new list after.
            BreakpointInfo[] added = list.Where(b => this.FindBreakpoint(b.ProjectName, b.FileName, b.FileLine) == null).ToArray();
            BreakpointInfo[] previous = this.breakpoints;
            this.breakpoints = list.ToArray();
            BreakpointInfo[] removed = previous.Where(b => this.FindBreakpoint(b.ProjectName, b.FileName, b.FileLine) == null).ToArray();
            this.OnPropertyChanged(nameof(Breakpoints));
            // Breakpoints match by project, file and line, so a change in hit count alone raises
            // no event.
            if (added.Length > 0 || removed.Length > 0)
                this.BreakpointsChanged?.Invoke(added, removed);
        }

        #endregion
    }
}
