/*
 * Mirrors the controller's thread execution state into bindable collections and selection
 * properties for a debugging view. It also keeps a breakpoint list, passing breakpoint changes to
 * ExecutionManager while the relevant projects run and editing the local list otherwise.
 * UpdateExecutionState drives each refresh in a fixed order: it reads
 * ExecutionManager.ExecutionState, reconciles AvailableThreads and their stack frames in place,
 * copies the selected thread's file, line and state into the Selected* properties, and then
 * recomputes the set of running projects. That set is shared under lockObject, so
 * GetProjectRunStatus can read it. InitializeConnection picks a starting project and thread once,
 * and returns early after ExecutionProject is set.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.UserConsole;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution
{
    public class ExecutionState : NotifierBase
    {
        /// <summary>
        /// Guards runningProjects, which GetProjectRunStatus reads and which UpdateRunningProjects
        /// and ClearExecutionStates rewrite.
        /// </summary>
        private readonly object lockObject;

        private readonly ILanguageService languageService;
        private readonly ILogSource logSource;
        private readonly ControllerHelper controllerHelper;
        private readonly ExecutionManager executionManager;
        private readonly UserConsoleManager userConsoleManager;
        /// <summary>
        /// Called afresh on each use, so a lookup by name always sees the project list as it is at
        /// that moment.
        /// </summary>
        private readonly Func<GplProject[]> projectListingHelper;
        /// <summary>
        /// Project names gathered from live threads and their stack frames by
        /// UpdateRunningProjects; each add checks Contains first, so no name appears twice.
        /// </summary>
        private readonly List<String> runningProjects;

        private ThreadInfo selectedThread;
        private StackInfo selectedStackInfo;
        private GplThreadState selectedThreadState;
        private String selectedThreadFile;
        private Int32 selectedThreadLineNumber;
        private Int32 targetedThreadLineNumber;
        private GplProject executionProject;

        /// <summary>
        /// Created once in the constructor from the OutputManager; UpdateLogMessages just calls its
        /// Update.
        /// </summary>
        private GplOutputHelper outputHelper;

        private String consoleOutput;
        private Breakpoint selectedBreakpoint;

        public GplProject ExecutionProject
        {
            get
            {
                return this.executionProject;
            }

            set
            {
                this.UpdateValue(value, ref this.executionProject, "ExecutionProject");
            }
        }

        public String ExecutionProjectName
        {
            get
            {
                return this.ExecutionProject?.Name;
            }
            set
            {
                // The != check is case-sensitive, but the lookup below ignores case, so setting
                // "demo" while "Demo" is selected re-selects the same project; a name that matches
                // nothing sets ExecutionProject to null.
                if (value != this.ExecutionProjectName)
                {
                    this.ExecutionProject = this.projectListingHelper().FirstOrDefault(p => String.Compare(p.Name, value, true) == 0);
                    // The ExecutionProject setter only notifies for itself, so the derived name
                    // property needs its own change notification.
                    this.OnPropertyChanged("ExecutionProjectName");
                }
            }
        }

        public Boolean IsProjectRunning
        {
            get
            {
                // Derived from the thread count and has no backing field, so UpdateExecutionState
                // and ClearExecutionStates compare it before and after their work and raise its
                // notification by hand.
                return this.AvailableThreads.Count > 0;
            }
        }

        public ExtendedObservableCollection<ThreadInfo> AvailableThreads
        {
            get;
            set;
        }

        public ThreadInfo SelectedThread
        {
            get
            {
                return this.selectedThread;
            }

            set
            {
                // The frame reset and the IsThreadSelected notification run only when UpdateValue
                // returns true; a null thread leaves SelectedStackInfo null.
                if (this.UpdateValue(value, ref this.selectedThread, "SelectedThread"))
                {
                    // Setting the thread is resetting the stack to whatever new thread's stack 0 is
                    this.SelectedStackInfo = value?.StackDetails.FirstOrDefault();
                    this.OnPropertyChanged("IsThreadSelected");
                }
            }
        }

        public StackInfo SelectedStackInfo
        {
            get
            {
                return this.selectedStackInfo;
            }
            set
            {
                this.UpdateValue(value, ref this.selectedStackInfo, "SelectedStackInfo");
            }
        }

        public Boolean IsThreadSelected
        {
            get
            {
                return this.SelectedThread != null;
            }
        }

        public GplThreadState SelectedThreadState
        {
            get
            {
                return this.selectedThreadState;
            }
            set
            {
                // Any state change, including SetActiveThreadState marking the thread Running,
                // moves the frame selection back to frame 0 of the current thread, or to null if
                // no thread is selected.
                if (this.UpdateValue(value, ref this.selectedThreadState, "SelectedThreadState"))
                {
                    // Setting the thread is resetting the stack to whatever new thread's stack 0 is
                    this.SelectedStackInfo = this.SelectedThread?.StackDetails.FirstOrDefault();
                }
            }
        }

        public String SelectedThreadFile
        {
            get
            {
                return this.selectedThreadFile;
            }
            set
            {
                if (this.UpdateValue(value, ref this.selectedThreadFile, "SelectedThreadFile"))
                {
                    // A changed file re-raises SelectedThreadState as well; SetActiveThreadState
                    // blanks the file, so it relies on this second notification.
                    this.OnPropertyChanged("SelectedThreadState");
                }
            }
        }

        public Int32 SelectedThreadLineNumber
        {
            get
            {
                return this.selectedThreadLineNumber;
            }
            set
            {
                this.UpdateValue(value, ref this.selectedThreadLineNumber, "SelectedThreadLineNumber");
            }
        }

        public Int32 TargetedThreadLineNumber
        {
            get
            {
                return this.targetedThreadLineNumber;
            }
            set
            {
                this.UpdateValue(value, ref this.targetedThreadLineNumber, "TargetedThreadLineNumber");
            }
        }

        public String ConsoleOutput
        {
            get
            {
                return this.consoleOutput;
            }
            set
            {
                this.UpdateValue(value, ref this.consoleOutput, "ConsoleOutput");
            }
        }

        public ExtendedObservableCollection<String> ConsoleCommands
        {
            get;
            set;
        }

        public ExtendedObservableCollection<Breakpoint> Breakpoints
        {
            get;
            set;
        }

        public Breakpoint SelectedBreakpoint
        {
            get
            {
                return this.selectedBreakpoint;
            }
            set
            {
                this.UpdateValue(value, ref this.selectedBreakpoint, "SelectedBreakpoint");
            }
        }

        public String BreakpointModeDescription
        {
            get
            {
                // Computed on every read from the manager's current mode;
                // UpdateBreakpointModeState raises the notification that makes bindings read it
                // again.
                return this.languageService.GetLanguageText(this.executionManager.BreakpointExecutionMode);
            }
        }

        public GplOutputHelper OutputHelper
        {
            get
            {
                return this.outputHelper;
            }
        }

        /// <summary>
        /// All collections are created here. ExecutionProject stays null until InitializeConnection
        /// or ExecutionProjectName assigns it, and the empty ConsoleOutput goes through the
        /// property so its notification fires.
        /// </summary>
        public ExecutionState(ILanguageService languageService, ILogService logService, ControllerHelper controllerHelper, ExecutionManager executionManager, OutputManager outputManager, UserConsoleManager userConsoleManager, Func<GplProject[]> projectListingHelper)
        {
            this.languageService = languageService;
            this.logSource = logService.GetLogSource("ExecutionState");
            this.controllerHelper = controllerHelper;
            this.executionManager = executionManager;
            this.userConsoleManager = userConsoleManager;
            this.projectListingHelper = projectListingHelper;
            this.lockObject = new Object();
            this.AvailableThreads = new ExtendedObservableCollection<ThreadInfo>();
            this.selectedThread = null;
            this.runningProjects = new List<String>();
            this.outputHelper = new GplOutputHelper(outputManager);
            this.ConsoleCommands = new ExtendedObservableCollection<String>();
            this.ConsoleOutput = String.Empty;
            this.Breakpoints = new ExtendedObservableCollection<Breakpoint>();
        }

        public void InitializeConnection()
        {
            // Already Initialized
            if (this.ExecutionProject != null)
            {
                return;
            }

            // Preference order for the starting thread is Paused, then ThreadError, then the first
            // thread. For example, with threads [Running A, ThreadError B, Paused C], C is
            // selected and its project is looked up.
            GplProject[] projectListings = this.projectListingHelper();
            ExtendedObservableCollection<ThreadInfo> threadsAvailable = this.AvailableThreads;
            if (threadsAvailable.Count > 0)
            {
                ThreadInfo thread = threadsAvailable.FirstOrDefault(t => t.ThreadState == GplThreadState.Paused);
                if (thread == null)
                {
                    thread = threadsAvailable.FirstOrDefault(t => t.ThreadState == GplThreadState.ThreadError);
                }

                if (thread == null)
                {
                    thread = threadsAvailable.First();
                }

                // The project is matched to the thread's Project ignoring case and is set before
                // SelectedThread.
                this.ExecutionProject = projectListings.FirstOrDefault(p => String.Compare(p.Name, thread.Project, true) == 0);
                this.SelectedThread = thread;
            }

            // Running thread project wasn't found, so select the first project available for now
            if (this.ExecutionProject == null)
            {
                // An empty project listing leaves ExecutionProject null, so the early return does
                // not trigger and a later call tries again.
                this.ExecutionProject = projectListings.FirstOrDefault();
            }

            // Runs whether or not a project was found, so the manager's breakpoint state is
            // refreshed on every call that gets past the early return.
            this.executionManager.RefreshBreakpoints();
        }

        public void UpdateExecutionState()
        {
            // A null state means no execution information is available, and all thread and
            // selection state is cleared.
            ThreadExecutionState state = this.executionManager.ExecutionState;
            if (state == null)
            {
                this.ClearExecutionStates();
                return;
            }

            Boolean wasRunning = this.IsProjectRunning;

            // Threads must be reconciled first so that UpdateSelectedThread copies fresh values
            // and UpdateRunningProjects reads the updated stacks.
            this.UpdateAvailableThreads(state);
            this.UpdateSelectedThread();

            // A change in the set of running projects also raises IsProjectRunning, even when
            // threads existed both before and after, so listeners re-query GetProjectRunStatus.
            Boolean changedRunningProjects = this.UpdateRunningProjects();

            // Only update the running flag if we changed running state
            if ((wasRunning != this.IsProjectRunning) || changedRunningProjects)
            {
                this.OnPropertyChanged("IsProjectRunning");
            }
        }

        public void UpdateLogMessages()
        {
            this.outputHelper.Update();
        }

        public void UpdateUserConsoleMessages()
        {
            // Both values are taken wholesale from the manager; the command list is rebuilt with
            // Clear then AddRange rather than merged.
            this.ConsoleOutput = this.userConsoleManager.Output;

            this.ConsoleCommands.Clear();
            this.ConsoleCommands.AddRange(this.userConsoleManager.PreviousCommands);
        }

        public void UpdateBreakpointModeState()
        {
            this.OnPropertyChanged("BreakpointModeDescription");
        }

        public void ExecuteConsoleCommand(String command)
        {
            this.userConsoleManager.SendCommand(command);
        }

        /// <summary>
        /// When added is true, one new Breakpoint is appended per info without a duplicate check.
        /// When it is false, the first entry that Breakpoint.DoesMatch pairs with each info is
        /// removed, and infos with no match are ignored. A single notification follows the loop,
        /// even for an empty array.
        /// </summary>
        public void UpdateBreakpoints(Boolean added, BreakpointInfo[] breakpointInfos)
        {
            foreach (BreakpointInfo info in breakpointInfos)
            {
                // Breakpoint added
                if (added)
                {
                    // Add It
                    Breakpoint bp = new Breakpoint(info);
                    this.Breakpoints.Add(bp);
                    continue;
                }

                Breakpoint existingBp = this.Breakpoints.FirstOrDefault(b => Breakpoint.DoesMatch(b, info));
                if (existingBp != null)
                {
                    this.Breakpoints.Remove(existingBp);
                }
            }

            this.OnPropertyChanged("Breakpoints");
        }

        public void BreakpointsRefreshed(String projectName)
        {
            // I dont believe we are guaranteed that a project will give us a break points refresh when it is done
            // running, so we should clear out break pont states in this case as well
            IEnumerable<Breakpoint> breakpointsToClear = this.Breakpoints.Where(b => b.IsVirtual && b.ProjectName == projectName).ToList();
            foreach (Breakpoint breakpointToClear in breakpointsToClear)
            {
                this.Breakpoints.Remove(breakpointToClear);
            }

            this.OnPropertyChanged("Breakpoints");
        }

        public void ToggleBreakpoint(String projectName, String fileName, Int32 lineNumber)
        {
            // Project Running, Tell the executionManager
            if (this.executionManager.AnyProjectsExecuting)
            {
                this.executionManager.ToggleBreakpoint(projectName, fileName, lineNumber);
                return;
            }

            // Not running, Simulate Breakpoint

            Breakpoint existingBreakpoint = this.Breakpoints.FirstOrDefault(b => (b.ProjectName == projectName) && (b.FileName == fileName) && (b.FileLine == lineNumber));

            // Breakpoint already exists, remove
            if (existingBreakpoint != null)
            {
                this.Breakpoints.Remove(existingBreakpoint);
            }
            // Breakpoint doesnt exists, add
            else
            {
                Breakpoint newBreakpoint = new Breakpoint(projectName, fileName, lineNumber);
                this.Breakpoints.Add(newBreakpoint);
            }

            this.OnPropertyChanged("Breakpoints");
        }

        public void ChangeVirtualBreakpoint(Boolean apply, String projectName, String fileName, Int32 lineNumber)
        {
            // With apply true, the entry is added only if absent. With apply false, it is removed
            // only if present. An existing entry with apply true changes nothing, although the
            // trailing notification still fires.
            Breakpoint existingBreakpoint = this.Breakpoints.FirstOrDefault(b => (b.ProjectName == projectName) && (b.FileName == fileName) && (b.FileLine == lineNumber));

            // Breakpoint already exists
            if (existingBreakpoint != null)
            {
                // If we are stopping a breakpoint, clear it
                if (!apply)
                {
                    this.Breakpoints.Remove(existingBreakpoint);
                    this.OnPropertyChanged("Breakpoints");
                }
                // Else true and we are restarting the project, dont simulate the breakpoint since it already exists
            }
            // Not exists, if started, simulate it
            else if (apply)
            {
                Breakpoint newBreakpoint = new Breakpoint(projectName, fileName, lineNumber);
                this.Breakpoints.Add(newBreakpoint);
                this.OnPropertyChanged("Breakpoints");
            }

            this.OnPropertyChanged("Breakpoints");
        }

        public void ClearAllBreakpoints()
        {
            // The local list is emptied before the manager is told, and no "Breakpoints"
            // notification is raised here.
            this.Breakpoints.Clear();
            this.executionManager.ClearAllBreakpoints();
        }

        /// <summary>
        /// When the named project is running, the manager receives the line set. Otherwise, the
        /// local entries for this file are reconciled to exactly lineNumbers. For example, existing
        /// lines {3, 5} with lineNumbers [3, 7] keep 3, drop 5 and add 7.
        /// </summary>
        public void SetBreakpoints(String projectName, String fileName, Int32[] lineNumbers)
        {
            if (this.executionManager.IsProjectRunning(projectName))
            {
                this.executionManager.SetBreakpoints(projectName, fileName, lineNumbers);
                return;
            }

            // Remove any breakpoints that no longer exist
            foreach (Breakpoint bp in this.Breakpoints.Where(bp => (String.Compare(bp.ProjectName, projectName, true) == 0) && (String.Compare(bp.FileName, fileName, true) == 0) && !lineNumbers.Contains(bp.FileLine)).ToArray())
            {
                this.Breakpoints.Remove(bp);
            }

            for (Int32 i = 0; i < lineNumbers.Length; i++)
            {
                Int32 lineNumber = lineNumbers[i];
                // A line repeated in lineNumbers finds the entry added on its first occurrence, so
                // no duplicate is created.
                Breakpoint existingBreakpoint = this.Breakpoints.FirstOrDefault(b => (b.ProjectName == projectName) && (b.FileName == fileName) && (b.FileLine == lineNumber));
                if (existingBreakpoint != null)
                {
                    continue;
                }

                Breakpoint newBreakpoint = new Breakpoint(projectName, fileName, lineNumber);
                this.Breakpoints.Add(newBreakpoint);
            }

            this.OnPropertyChanged("Breakpoints");
        }

        /// <summary>
        /// Unlike SetBreakpoints, every local entry for the file is dropped and one entry is
        /// re-added per line number, with no duplicate check and no "Breakpoints" notification. For
        /// example, entries at 10 and 20 with lineNumbers [12, 22] become entries at 12 and 22.
        /// </summary>
        public void ReIndexBreakpoint(String projectName, String fileName, Int32[] lineNumbers)
        {
            // Project is running, break points will be processed, can readd existing
            if (this.executionManager.IsProjectRunning(projectName))
            {
                return;
            }

            IEnumerable<Breakpoint> fileBreakpoints = this.Breakpoints.Where(b => (b.ProjectName == projectName) && (b.FileName == fileName)).ToArray();
            foreach (Breakpoint bp in fileBreakpoints)
            {
                this.Breakpoints.Remove(bp);
            }

            for (Int32 i = 0; i < lineNumbers.Length; i++)
            {
                Int32 lineNumber = lineNumbers[i];
                Breakpoint lineBreakpoint = new Breakpoint(projectName, fileName, lineNumber);
                this.Breakpoints.Add(lineBreakpoint);
            }
        }

        public void ThreadStep(String threadName, StepFlags stepFlags)
        {
            // Until we return a stepped event, mask the stop event coming back from performing the step
            this.SetActiveThreadState(threadName, GplThreadState.Running);
            this.executionManager.Step(threadName, stepFlags);
        }

        public void ThreadResume(String threadName)
        {
            // Until we return a stepped event, mask the stop event coming back from performing the step
            this.SetActiveThreadState(threadName, GplThreadState.Running);
            this.executionManager.ResumeThread(threadName);
        }

        public void ThreadGotoLine(String threadName, Int32 lineNumber)
        {
            this.executionManager.GotoThreadLine(threadName, lineNumber);
        }

        public void ProjectRun(String projectName)
        {
            this.executionManager.RunProject(projectName, false);
        }

        /// <summary>
        /// Reflects the project set from the last UpdateExecutionState, or an empty set after
        /// ClearExecutionStates; the match is case-sensitive.
        /// </summary>
        public Boolean GetProjectRunStatus(String projectName)
        {
            lock(this.lockObject)
            {
                return this.runningProjects.Contains(projectName);
            }
        }

        public void ClearExecutionStates()
        {
            Boolean wasRunning = this.IsProjectRunning;

            if (this.AvailableThreads.Any())
            {
                this.AvailableThreads.Clear();
            }

            // Clearing the selection first means the SelectedThreadState change below resets
            // SelectedStackInfo to null rather than to a frame of the old thread.
            this.SelectedThread = null;

            lock (this.lockObject)
            {
                this.runningProjects.Clear();
            }

            this.SelectedThreadState = GplThreadState.Unknown;
            this.SelectedThreadFile = String.Empty;
            // -1 marks "no line", the same value UpdateSelectedThread uses when nothing is
            // selected.
            this.SelectedThreadLineNumber = -1;

            // Only update the running flag if we changed running state
            if (wasRunning != this.IsProjectRunning)
            {
                this.OnPropertyChanged("IsProjectRunning");
            }
        }

        /// <summary>
        /// Returns an empty array, without calling the controller, when no thread is selected.
        /// </summary>
        public String[] ResolveVariable(String variableName)
        {
            ThreadInfo thread = this.SelectedThread;
            if (thread == null)
            {
                return new String[0];
            }

            // The frame number is the selected frame's position in the thread's StackDetails.
            // IndexOf gives -1 when no frame is selected or the frame is not in this list, and
            // that falls back to frame 0.
            Int32 frameNumber = thread.StackDetails.IndexOf(this.SelectedStackInfo);
            if (frameNumber < 0)
            {
                frameNumber = 0;
            }

            String[] values;
            try
            {
                values = this.controllerHelper.ResolveVariable(thread.ThreadName, variableName, frameNumber);
            }
            catch (Exception ex)
            {
                values = new String[0];
                this.logSource.Log(ex, "");
            }

            return values;
        }

        private void UpdateSelectedThread()
        {
            // UpdateAvailableThreads already falls back to the first thread, so when called from
            // UpdateExecutionState this is null only if no threads exist.
            ThreadInfo thread = this.SelectedThread;

            // No thread selected, use the first waiting
            if (thread == null)
            {
                // The selection fields are blanked before trying the first Paused thread; if there
                // is none, they stay empty, -1 and Unknown.
                this.SelectedThreadFile = String.Empty;
                this.SelectedThreadLineNumber = -1;
                this.SelectedThreadState = GplThreadState.Unknown;
                this.SelectedThread = this.AvailableThreads.FirstOrDefault(t => t.ThreadState == GplThreadState.Paused);

                thread = this.SelectedThread;
            }

            if (thread != null)
            {
                // The file is set before the state, and its change re-raises SelectedThreadState
                // as well.
                this.SelectedThreadFile = thread.File;
                this.SelectedThreadLineNumber = thread.LineNumber;
                this.SelectedThreadState = thread.ThreadState;
            }
        }

        private void UpdateAvailableThreads(ThreadExecutionState state)
        {
            // The collection is reconciled in place by thread name, so existing ThreadInfo and
            // StackInfo objects, and the selection that points at them, are reused between
            // refreshes.
            String[] runningThreadNames = state.ThreadNames;

            // Remove threads that dont exist anymore
            String[] availableThreadNames = this.AvailableThreads.Select(t => t.ThreadName).ToArray();
            String[] threadsToRemove = availableThreadNames.Where(name => !runningThreadNames.Contains(name)).ToArray();
            for (Int32 i = 0; i < threadsToRemove.Length; i++)
            {
                String threadToRemove = threadsToRemove[i];
                ThreadInfo threadInfo = this.AvailableThreads.FirstOrDefault(t => t.ThreadName == threadToRemove);
                if (threadInfo != null)
                {
                    // A disappearing thread that is currently selected is deselected before
                    // removal, which also clears the frame selection.
                    if (threadInfo == this.selectedThread)
                    {
                        this.SelectedThread = null;
                    }

                    this.AvailableThreads.Remove(threadInfo);
                }
            }

            Int32 count = this.AvailableThreads.Count - runningThreadNames.Length;

            // Update any that do exist
            for (Int32 i = 0; i < runningThreadNames.Length; i++)
            {
                String threadName = runningThreadNames[i];
                ThreadInfo threadInfo = this.AvailableThreads.FirstOrDefault(t => t.ThreadName == threadName);
                if (threadInfo == null)
                {
                    threadInfo = new ThreadInfo();
                    this.AvailableThreads.Add(threadInfo);
                }

                state.GetThreadSource(threadName, out String project, out String fileName, out Int32 fileLine);

                threadInfo.ThreadName = threadName;
                threadInfo.ThreadState = state.GetThreadState(threadName);
                // Set after ThreadState. Setting it moves the previous description into
                // ThreadInfo.LastStatus when the text changes.
                threadInfo.ThreadStateDescription = this.languageService.GetLanguageText(threadInfo.ThreadState);
                threadInfo.Project = project;
                threadInfo.File = fileName;
                threadInfo.LineNumber = fileLine;

                // Frames are kept only for Paused or ThreadError threads; any other state empties
                // StackDetails.
                if (threadInfo.ThreadState != GplThreadState.Paused && threadInfo.ThreadState != GplThreadState.ThreadError)
                {
                    threadInfo.StackDetails.Clear();
                    continue;
                }

                StackObj stack = state.GetThreadStack(threadName);

                if (stack == null)
                {
                    threadInfo.StackDetails.Clear();
                    continue;
                }

                // A null frame-number array counts as zero frames, so all existing frames are
                // removed. The other obj arrays are read at the same index, so they must hold at
                // least this many entries.
                Int32 stackLength = stack.objFrameNumber?.Length ?? 0;

                // Extra frames are trimmed from the end and the rest are overwritten by index. For
                // example, 5 existing frames and a new stack of 3 remove frames 4 and 3, then
                // rewrite frames 0 to 2.
                count = threadInfo.StackDetails.Count - stackLength;
                if (count > 0)
                {
                    for (Int32 j = count, k = 0; k < j; k++)
                    {
                        threadInfo.StackDetails.Remove(threadInfo.StackDetails.Last());
                    }
                }

                for (Int32 j = 0; j < stackLength; j++)
                {
                    if (j >= threadInfo.StackDetails.Count)
                    {
                        threadInfo.StackDetails.Add(new StackInfo());
                    }

                    StackInfo stackInfo = threadInfo.StackDetails[j];

                    stackInfo.FrameNumber = stack.objFrameNumber[j];
                    stackInfo.Project = stack.objProjectName[j];
                    stackInfo.Process = stack.objProcessName[j];
                    stackInfo.ProcessLineNumber = stack.objProcessLine[j];
                    stackInfo.File = stack.objFileName[j];
                    stackInfo.LineNumber = stack.objFileLine[j];
                    stackInfo.FrameSize = stack.objFrameSize[j];
                }
            }

            if (this.SelectedThread == null)
            {
                // Falls back to the first thread of any state, so after this SelectedThread is
                // null only when no threads exist.
                this.SelectedThread = this.AvailableThreads.FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns whether the set of running projects changed. Threads in Unknown state are
        /// skipped.
        /// </summary>
        private Boolean UpdateRunningProjects()
        {
            // get the projects associated with running threads
            List<String> threadProjects = new List<String>();
            // For each other thread, it collects the project from the thread's file path, the
            // thread's Project, and each frame's project. For example, Project "A", File "B/main"
            // and a frame File "C/x" yield {B, A, C}. Null names are collected like any other.
            ThreadInfo[] runningThreads = this.AvailableThreads.Where(t => t.ThreadState != GplThreadState.Unknown).ToArray();
            foreach (ThreadInfo threadInfo in runningThreads)
            {
                ThreadInfo.GetFileDetails(threadInfo, out String fileProject, out String fileName);
                if (!threadProjects.Contains(fileProject))
                {
                    threadProjects.Add(fileProject);
                }

                if (!threadProjects.Contains(threadInfo.Project))
                {
                    threadProjects.Add(threadInfo.Project);
                }

                foreach (StackInfo stackInfo in threadInfo.StackDetails)
                {
                    StackInfo.GetFileDetails(stackInfo, out String frameProject, out fileName);
                    if (!threadProjects.Contains(frameProject))
                    {
                        threadProjects.Add(frameProject);
                    }
                }
            }

            // Both differences are taken against the current list, and the changes are applied
            // under the lock only when one of them is non-empty.
            String[] projectsToRemove = this.runningProjects.Where(p => !threadProjects.Contains(p)).ToArray();
            String[] projectsToAdd = threadProjects.Where(p => !this.runningProjects.Contains(p)).ToArray();
            if (projectsToAdd.Any() || projectsToRemove.Any())
            {
                lock (lockObject)
                {
                    foreach (String projectToRemove in projectsToRemove)
                    {
                        this.runningProjects.Remove(projectToRemove);
                    }

                    foreach (String projectToAdd in projectsToAdd)
                    {
                        this.runningProjects.Add(projectToAdd);
                    }
                }
            }

            return projectsToAdd.Any() || projectsToRemove.Any();
        }

        /// <summary>
        /// Does nothing unless threadName exactly matches the selected thread.
        /// </summary>
        private void SetActiveThreadState(String threadName, GplThreadState state)
        {
            ThreadInfo thread = this.selectedThread;
            if (thread == null || thread.ThreadName != threadName)
            {
                return;
            }

            // Writes the ThreadInfo state directly, without updating its description. Setting
            // SelectedThreadState resets the frame to frame 0, and blanking the file re-raises the
            // state. The next UpdateExecutionState overwrites all of this from the controller.
            thread.ThreadState = state;
            this.SelectedThreadState = state;
            this.SelectedThreadFile = String.Empty;
        }
    }
}
