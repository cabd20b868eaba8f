/*
 * Stops the current execution project by name. The project is read through getExecutionProject
 * each time, so the command follows whatever project is current.
 */
using System;

using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Dynamic Command
    /// </summary>
    internal class StopProjectCommand : CommandBase
    {
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getExecutionProject;

        public StopProjectCommand(ExecutionManager executionManager, IWorkingSource workingSource, Func<GplProject> getExecutionProject)
        {
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getExecutionProject = getExecutionProject;
        }

        protected override bool OnCanExecute()
        {
            var project = this.getExecutionProject();
            // No project, or other running work, disables the command outright.
            if (this.workingSource.IsRunning || project == null)
            {
                return false;
            }

            // The reverse of the start and compile rule: stopping is offered only while the
            // project is not idle.
            return !this.executionManager.IsProjectIdle(project.Name);
        }

        protected override void OnExecute()
        {
            var project = this.getExecutionProject();
            // Rechecked because the project may be gone by the time the command runs, even after
            // CanExecute passed.
            if (project == null)
            {
                return;
            }

            this.executionManager.StopProject(project.Name);
        }
    }
}
