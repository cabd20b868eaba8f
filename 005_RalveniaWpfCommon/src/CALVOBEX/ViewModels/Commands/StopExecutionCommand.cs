/*
 * Stops all execution through the ExecutionManager's StopExecution call, unlike
 * StopProjectCommand, which stops a single named project.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class StopExecutionCommand : CommandBase
    {
        private readonly ConnectionManager connectionManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;

        public StopExecutionCommand(ConnectionManager connectionManager, ExecutionManager executionManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
        }

        /// <summary>
        /// Enabled only while no other work runs, at least one project is executing and the
        /// connection manager reports a live connection; losing the connection disables the command
        /// even with projects still marked as executing.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return !this.workingSource.IsRunning
                && this.executionManager.AnyProjectsExecuting
                && this.connectionManager.IsConnected;
        }

        protected override void OnExecute()
        {
            this.executionManager.StopExecution();
        }
    }
}
