/*
 * Moves a paused thread to the line that ExecutionState holds as TargetedThreadLineNumber, for the
 * thread returned by getSelectedThread.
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
    internal class ThreadGotoLineCommand : CommandBase
    {
        private readonly ExecutionState executionState;
        private readonly IWorkingSource workingSource;
        private readonly Func<ThreadInfo> getSelectedThread;

        public ThreadGotoLineCommand(ExecutionState executionState, IWorkingSource workingSource, Func<ThreadInfo> getSelectedThread)
        {
            this.executionState = executionState;
            this.workingSource = workingSource;
            this.getSelectedThread = getSelectedThread;
        }

        protected override bool OnCanExecute()
        {
            var thread = this.getSelectedThread();

            // Needs a selected paused thread and a targeted line; the value -1 is treated as no
            // target and disables the command.
            return !this.workingSource.IsRunning
                && thread != null
                && thread.ThreadState == GplThreadState.Paused
                && this.executionState.TargetedThreadLineNumber != -1;
        }

        protected override void OnExecute()
        {
            var thread = this.getSelectedThread();
            if (thread == null)
            {
                // A selection cleared after CanExecute passed ends the command without sending
                // anything.
                return;
            }

            var line = this.executionState.TargetedThreadLineNumber;
            this.executionState.ThreadGotoLine(thread.ThreadName, line + 1);
        }
    }
}
