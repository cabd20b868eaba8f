/*
 * Links one program file's editor to the program's execution state, its compilation results and
 * its find and reference settings. Breakpoints and the active line are not stored here. They are
 * recomputed from ExecutionState each time it raises a matching property change, then pushed to
 * the view through the BreakpointsUpdated and ActiveLineUpdated callbacks. Stepping, resuming and
 * caret-line targeting act on the selected thread only when that thread's location resolves to
 * this project and file. On dispose, this file's syntax content is removed from the compilation
 * status before the base cleanup runs.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Protocols;
using GplComm = Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.General.ViewModels.Find;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Programs
{
    public class GplProgramDocumentData : GplDocumentData
    {
        private readonly FindReplaceSettings findReplaceSettings;
        private readonly ReferenceSettings referenceSettings;
        private readonly CompilationStatus compilationStatus;

        public Action<Breakpoint[]> BreakpointsUpdated { get; set; }
        public Action<int> ActiveLineUpdated { get; set; }

        public Breakpoint[] Breakpoints
        {
            get
            {
                // Breakpoints are shown only for projects in controller memory; any other
                // source gets an empty array, never null.
                if (Project.Source != ProjectSource.RemoteMemory)
                {
                    return new Breakpoint[] { };
                }

                // Project and file names are matched case-insensitively, so a breakpoint recorded
                // as "MAIN.gpl" still shows in a file named "main.gpl".
                return ExecutionState.Breakpoints
                    .Where(b => AreEqual(b.ProjectName, Project.Name) && AreEqual(b.FileName, File.Name))
                    .ToArray();
            }
        }
        public int ActiveLineNumber
        {
            get
            {
                ThreadInfo threadInfo = ExecutionState.SelectedThread;

                if (DoesThreadMatch(threadInfo) && (threadInfo.ThreadState != GplComm.GplThreadState.Idle) && (threadInfo.ThreadState != GplComm.GplThreadState.Unknown))
                {
                    return threadInfo.LineNumber;
                }

                return -1;
            }
        }
        public ICommand GotoLineCommand { get; private set; }
        public ICommand ReferenceGotoCommand { get; private set; }
        public ICommand ReferencesFindAllCommand { get; private set; }
        public ICommand GenerateCodeFromStatementCommand { get; private set; }
        public ICommand ReferencesRenameAllCommand { get; private set; }
        public ICommand NavigateBackwardCommand { get; private set; }
        public ICommand NavigateForwardCommand { get; private set; }

        /// <summary>
        /// Starts at -2, a value ActiveLineNumber never returns. The first selected-thread change
        /// therefore always reaches ActiveLineUpdated, even when the result is -1.
        /// </summary>
        private int lastActiveLine = -2;

        public GplProgramDocumentData(GplProject project, GplFile file,
            FindReplaceSettings findReplaceSettings, CurrentFindResults findResults, ReferenceSettings referenceSettings, ExecutionState executionState, CompilationStatus compilationStatus,
            ICommand gotoLineCommand, ICommand referenceGotoCommand, ICommand referencesFindAllCommand, ICommand renameAllReferencesCommand, ICommand generateCodeFromStatementCommand, ICommand navigateBackwardCommand, ICommand navigateForwardCommand)
            : base(project, file, findResults, executionState)
        {
            this.findReplaceSettings = findReplaceSettings;
            this.referenceSettings = referenceSettings;
            this.compilationStatus = compilationStatus;

            GotoLineCommand = gotoLineCommand;
            this.ReferenceGotoCommand = referenceGotoCommand;
            this.ReferencesFindAllCommand = referencesFindAllCommand;
            ReferencesRenameAllCommand = renameAllReferencesCommand;
            GenerateCodeFromStatementCommand = generateCodeFromStatementCommand;
            NavigateBackwardCommand = navigateBackwardCommand;
            NavigateForwardCommand = navigateForwardCommand;
        }

        /// <summary>
        /// Both breakpoint methods do nothing unless the project is in memory, which matches the
        /// empty Breakpoints array returned for other sources.
        /// </summary>
        public void ToggleBreakpoint(int lineNumber)                    { if (!IsInMemory) return; ExecutionState.ToggleBreakpoint(Project.Name, File.Name, lineNumber); }
        public void ReIndexBreakpoints(int[] lineNumbers)               { if (!IsInMemory) return; ExecutionState.ReIndexBreakpoint(Project.Name, File.Name, lineNumbers); }

        /// <summary>
        /// Each step and resume method silently ignores the request when the selected thread is
        /// missing, belongs to another file, or the project is not in memory.
        /// </summary>
        public void StepOver()                                          { ThreadInfo threadInfo = ExecutionState.SelectedThread; if (!DoesThreadMatch(threadInfo)) return; ExecutionState.ThreadStep(threadInfo.ThreadName, GplComm.StepFlags.StepOver); }
        public void StepInto()                                          { ThreadInfo threadInfo = ExecutionState.SelectedThread; if (!DoesThreadMatch(threadInfo)) return; ExecutionState.ThreadStep(threadInfo.ThreadName, GplComm.StepFlags.StepInto); }
        public void StepOut()                                           { ThreadInfo threadInfo = ExecutionState.SelectedThread; if (!DoesThreadMatch(threadInfo)) return; ExecutionState.ThreadStep(threadInfo.ThreadName, GplComm.StepFlags.StepOut); }
        public void ResumeExecution()                                   { ThreadInfo threadInfo = ExecutionState.SelectedThread; if (!DoesThreadMatch(threadInfo)) return; ExecutionState.ThreadResume(threadInfo.ThreadName); }

        public void UpdateCompilationErrors(IEnumerable<IParseError> parseErrors) { compilationStatus.UpdateEditorResults(Project, File, parseErrors); }

        /// <summary>
        /// Returns null, not an empty array, when the project is not in controller memory or is not
        /// running. Callers must handle null as "nothing to show".
        /// </summary>
        internal string[] VariableHover(string variableName)            { if (Project.Source != ProjectSource.RemoteMemory || !IsProjectRunning) return null; return ExecutionState.ResolveVariable(variableName); }

        internal void ContextMenuOpening(IEditorView editorView, int offset)      { referenceSettings.UpdateSourceReferences(Project, editorView, offset); }
        public void UpdateFindText(string text) => findReplaceSettings.FindText = text;
        /// <summary>
        /// The caret line is published as the targeted thread line only when the selected thread
        /// runs in this file. Otherwise -1 is published, so a caret in another editor does not
        /// target this thread.
        /// </summary>
        public override void SetDocumentPosition(int documentPosition, int lineNumber)
        {
            base.SetDocumentPosition(documentPosition, lineNumber);

            ThreadInfo threadInfo = ExecutionState.SelectedThread;
            int threadLineNumber = DoesThreadMatch(threadInfo) ? lineNumber : -1;
            ExecutionState.TargetedThreadLineNumber = threadLineNumber;
        }
        /// <summary>
        /// Property names are compared as literal strings. Renaming those ExecutionState properties
        /// would silently stop these updates.
        /// </summary>
        protected override void OnExecutionStatePropertyChanged(PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Breakpoints") BreakpointsUpdated?.Invoke(Breakpoints);

            if (e.PropertyName == "SelectedThreadState" || e.PropertyName == "SelectedThreadLineNumber")
            {
                int lineNumber = ActiveLineNumber;
                // Drops notifications that leave the computed line unchanged, so the view is not
                // told twice about the same line.
                if (lineNumber != lastActiveLine)
                {
                    lastActiveLine = lineNumber;
                    ActiveLineUpdated?.Invoke(lineNumber);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Syntax content is removed before base disposal, while Project and File are still in
            // use.
            compilationStatus.RemoveSyntaxFileContent(Project, File);
            base.Dispose(disposing);
        }

        /// <summary>
        /// With ignoreCase true, two null names also compare equal.
        /// </summary>
        private bool AreEqual(string s1, string s2) => (string.Compare(s1, s2, true) == 0);
        /// <summary>
        /// Both the null-thread check and the in-memory check are needed. GetFileDetails then
        /// splits the thread's location into a project name and a file name, which are compared
        /// with this document's names.
        /// </summary>
        private bool DoesThreadMatch(ThreadInfo threadInfo) 
        { 
            if ((threadInfo == null) || !IsInMemory) 
                return false; 
            ThreadInfo.GetFileDetails(threadInfo, out string projectName, out string fileName); 
            return AreEqual(projectName, Project.Name) && AreEqual(fileName, File.Name);
        }

    }
}
