/*
 * Holds the shared state of an editor document that belongs to a project file: whether its project
 * is running, plus relaying file renames and execution-state changes. The constructor subscribes
 * to PropertyChanged on the file and on the execution state, and Dispose removes both handlers and
 * marks the object disposed, after which BeginInvoke ignores new calls. Only projects whose source
 * is remote memory recompute their run state, and they do it from the non-idle threads of the
 * execution state. Subclasses hook in through OnProjectRunStateChange and
 * OnExecutionStatePropertyChanged.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.General.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using ThreadState = Ralvenia.Common.Communication.Protocols.GplComm.GplThreadState;
using Ralvenia.Wpf.Common.Resources.Helpers;

using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors
{
    public abstract class GplDocumentData : NotifierBase, IDisposable
    {
        #region IDisposable Support

        public bool IsDisposed { get; private set; }

        #endregion
        #region public fields
        /// <summary>
        /// Called with the new value after IsProjectRunning changes, following
        /// OnProjectRunStateChange and the IsProjectNotRunning notification.
        /// </summary>
        public Action<bool> ProjectRunningUpdated { get; set; }
        public Action FileRenamed { get; set; }

        public GplProject Project { get; private set; }
        public GplFile File { get; private set; }
        public CurrentFindResults FindResults { get; private set; }
        public ExecutionState ExecutionState { get; private set; }

        public string FileName { get { return File.Name; } }

        public string Title { get { return FileName; } }

        public bool IsInMemory { get { return Project.Source == ProjectSource.RemoteMemory; } }

        private bool isProjectRunning;

        public bool IsProjectRunning
        {
            get
            {
                return isProjectRunning;
            }
            set
            {
                // The side effects run only when UpdateValue reports a change, so assigning the
                // same value again raises no hooks or callbacks.
                if (UpdateValue(value, ref isProjectRunning))
                {
                    OnProjectRunStateChange();
                    OnPropertyChanged("IsProjectNotRunning");
                    if (ProjectRunningUpdated != null)
                        ProjectRunningUpdated(value);
                }
            }
        }
        public bool IsProjectNotRunning
        {
            get { return !IsProjectRunning; }
        }

        #endregion
        #region Constructor

        public GplDocumentData(GplProject project, GplFile file, CurrentFindResults findResults, ExecutionState executionState)
        {
            Project = project;
            File = file;
            FindResults = findResults;
            ExecutionState = executionState;
            file.PropertyChanged += File_PropertyChanged;

            executionState.PropertyChanged += ExecutionState_PropertyChanged;

            // Documents not loaded from remote memory are never evaluated here, so
            // IsProjectRunning keeps its default false unless it is set from outside.
            if (IsInMemory)
                UpdateProjectRunState();
            
        }

         void UpdateProjectRunState()
        {
            // A deferred query over threads in any state other than Idle; each Any call below
            // enumerates it afresh.
            var running = ExecutionState.AvailableThreads.Where(t => t.ThreadState != ThreadState.Idle);
            // The project name is compared ignoring case, so a project named "GDE_JOGTO" also
            // takes the first branch, where any busy thread counts.
            bool isGde = string.Compare(Project.Name, "Gde_jogto", true) == 0;
            // only GDE thread can report GDE project running
            if (isGde)
                IsProjectRunning = running.Any();
            else
                // only non-GDE threads can report non-GDE projects running
                IsProjectRunning = running.Any(rt => string.Compare(rt.Project, "Gde_jogto") != 0);
        }

        private void File_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a Name change matters here, because FileName and Title are both derived from
            // File.Name.
            if (e.PropertyName == "Name")
            {
                OnPropertyChanged("Title");
                // The callback is queued on the dispatcher, so it runs after this handler returns,
                // and it is skipped if the document is already disposed when BeginInvoke is
                // called.
                if (FileRenamed != null)
                    this.BeginInvoke(() => FileRenamed?.Invoke());
            }
        }

        private void ExecutionState_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Run state is recomputed only for in-memory projects, but subclasses are told of
            // every execution-state change.
            if (e.PropertyName == "IsProjectRunning" && IsInMemory)
            {
                UpdateProjectRunState();
            }
            OnExecutionStatePropertyChanged(e);
        }
        #endregion
        #region public methods/events
        public virtual void SetDocumentPosition(int documentPosition, int lineNumber)
        {
            FindResults.SetCursorPosition(Project, File, documentPosition, lineNumber);
        }
        #endregion
        #region Protected fields/methods/events
        /// <summary>
        /// Only the disposing path unhooks the event handlers, while IsDisposed is set in either
        /// case.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                File.PropertyChanged -= File_PropertyChanged;
                ExecutionState.PropertyChanged -= ExecutionState_PropertyChanged;
            }
            IsDisposed = true;
        }

        protected virtual void OnExecutionStatePropertyChanged(PropertyChangedEventArgs e)
        {}

        /// <summary>
        /// Invokes the specified action using the current dispatcher if <c>IsDisposed</c> is false, immediately if the current thread is the dispatcher thread and <c>alwaysDispatch</c> is set to false.
        /// </summary>
        protected void BeginInvoke(Action action, bool alwaysDispatch = true)
        {
            if (IsDisposed)
                return;
            // The action runs inline only when the caller opted out of forced dispatch and is
            // already on the dispatcher thread; otherwise it is queued.
            if (!alwaysDispatch && Application.Current.Dispatcher.Thread == System.Threading.Thread.CurrentThread)
            {
                action();
                return;
            }
            Application.Current.Dispatcher.SafeBeginInvoke(action);
        }
        protected virtual void OnProjectRunStateChange()
        { }
        #endregion

        /// <summary>
        /// Calls Dispose(true) so that subclasses overriding Dispose(bool) run their cleanup
        /// through the same path.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
