/*
 * Stops the selected thread's project through ExecutionManager.StopProject, passing thread.Project
 * rather than the thread's own name.
 */
using System;

using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Execution;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class ThreadStopCommand : CommandBase
    {
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<ThreadInfo> getSelectedThread;

        public ThreadStopCommand(ExecutionManager executionManager, IWorkingSource workingSource, Func<ThreadInfo> getSelectedThread)
        {
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getSelectedThread = getSelectedThread;
        }

        protected override bool OnCanExecute()
        {
            // Unlike the other thread commands, this one doesn't check the thread's state: any
            // selected thread enables stopping while no other work runs.
            return !this.workingSource.IsRunning && this.getSelectedThread() != null;
        }

        protected override void OnExecute()
        {
            var thread = this.getSelectedThread();
            if (thread == null)
            {
                return;
            }

            // The stop targets the whole project, the same call StopProjectCommand makes with the
            // execution project's name.
            this.executionManager.StopProject(thread.Project);
        }
    }
}
