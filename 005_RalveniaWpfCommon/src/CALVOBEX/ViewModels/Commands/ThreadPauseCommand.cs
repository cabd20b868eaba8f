/*
 * Pauses the thread chosen by getSelectedThread by sending its name to the ExecutionManager; the
 * selection is re-read on each check and on each run.
 */
using System;

using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class ThreadPauseCommand : CommandBase
    {
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<ThreadInfo> getSelectedThread;

        public ThreadPauseCommand(ExecutionManager executionManager, IWorkingSource workingSource, Func<ThreadInfo> getSelectedThread)
        {
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getSelectedThread = getSelectedThread;
        }

        protected override bool OnCanExecute()
        {
            var thread = this.getSelectedThread();

            // Offered only for a running thread while no other work runs; paused and idle threads
            // leave the command disabled.
            return !this.workingSource.IsRunning
                && thread != null
                && thread.ThreadState == GplThreadState.Running;
        }

        protected override void OnExecute()
        {
            var thread = this.getSelectedThread();
            // A selection cleared after CanExecute passed ends the command quietly instead of
            // calling PauseThread.
            if (thread == null)
            {
                return;
            }

            // The thread is identified to the ExecutionManager by ThreadName alone.
            this.executionManager.PauseThread(thread.ThreadName);
        }
    }
}
