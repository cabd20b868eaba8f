/*
 * Resumes the selected thread through ExecutionState or, for an idle thread, starts its whole
 * project again with ProjectRun.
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
    internal class ThreadResumeCommand : CommandBase
    {
        private readonly ExecutionState executionState;
        private readonly IWorkingSource workingSource;
        private readonly Func<ThreadInfo> getSelectedThread;

        public ThreadResumeCommand(ExecutionState executionState, IWorkingSource workingSource, Func<ThreadInfo> getSelectedThread)
        {
            this.executionState = executionState;
            this.workingSource = workingSource;
            this.getSelectedThread = getSelectedThread;
        }

        protected override bool OnCanExecute()
        {
            var thread = this.getSelectedThread();

            // Enabled for any state except Running and Idle, so paused threads and any other
            // non-running state qualify.
            return !this.workingSource.IsRunning
                && thread != null
                && (thread.ThreadState != GplThreadState.Running && thread.ThreadState != GplThreadState.Idle);
        }

        protected override void OnExecute()
        {
            var thread = this.getSelectedThread();
            // Nothing happens when the selection is empty by the time the command runs.
            if (thread == null)
            {
                return;
            }

            // An idle thread has nothing to resume, so the project named by thread.Project is run
            // instead of calling ThreadResume.
            if (thread.ThreadState == GplThreadState.Idle)
            {
                this.executionState.ProjectRun(thread.Project);
                return;
            }

            // Resume goes through ExecutionState, not ExecutionManager, using the thread's name.
            this.executionState.ThreadResume(thread.ThreadName);
        }
    }
}
