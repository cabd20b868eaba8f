/*
 * Steps a paused thread once through ExecutionState, with the kind of step set by the StepFlags
 * given at construction.
 */
using System;

using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class ThreadStepCommand : CommandBase
    {
        /// <summary>
        /// Fixed per instance, so each kind of step needs its own command object sharing the same
        /// ExecutionState and selection.
        /// </summary>
        private readonly StepFlags stepFlags;
        private readonly ExecutionState executionState;
        private readonly IWorkingSource workingSource;
        private readonly Func<ThreadInfo> getSelectedThread;

        public ThreadStepCommand(StepFlags stepFlags, ExecutionState executionState, IWorkingSource workingSource, Func<ThreadInfo> getSelectedThread)
        {
            this.stepFlags = stepFlags;
            this.executionState = executionState;
            this.workingSource = workingSource;
            this.getSelectedThread = getSelectedThread;
        }

        protected override bool OnCanExecute()
        {
            var thread = this.getSelectedThread();

            // Stepping is allowed only from the Paused state and only while no other work runs.
            return !this.workingSource.IsRunning
                && thread != null
                && thread.ThreadState == GplThreadState.Paused;
        }

        protected override void OnExecute()
        {
            var thread = this.getSelectedThread();
            if (thread == null)
            {
                return;
            }

            // The flags are passed unchanged along with the thread's name.
            this.executionState.ThreadStep(thread.ThreadName, this.stepFlags);
        }
    }
}
