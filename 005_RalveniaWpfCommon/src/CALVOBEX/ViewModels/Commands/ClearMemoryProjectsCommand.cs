/*
 * Deletes every project in the project manager's memory list as a background command, after the
 * user confirms. OnBeforeExecution asks the user and closes every file of those projects through
 * the supplied helper. OnExecute then handles each project in turn. It stops the project's
 * execution, removes its references from the GPO data manager and the GPL program file manager
 * with DeleteProjectCommand's helpers, and deletes it. After the stop and after the delete, it
 * waits up to 15000 ms for that manager's background work to end.
 */
using System.Linq;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ClearMemoryProjectsCommand : BackgroundCommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Supplied by the owner to close one open file of a project. It is called for each file
        /// before any deletion starts.
        /// </summary>
        private readonly Action<GplProject, GplFile> closeFileHelper;

        public ClearMemoryProjectsCommand(
            ILogService logService,
            IGDSPromptService calvoBexPromptService,
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            GplProgramFileManager gplProgramFileManager,
            ExecutionManager executionManager,
            IWorkingSource workingSource,
            Action<GplProject, GplFile> closeFileHelper
            )
            : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.closeFileHelper = closeFileHelper;
        }

        protected override bool OnCanExecute()
        {
            // Needs an idle working source, a live connection and at least one memory project.
            return !this.workingSource.IsRunning && this.connectionManager.IsConnected && this.projectManager.MemoryProjects.Any();
        }

        protected override bool OnBeforeExecution()
        {
            // Returning false cancels the command before any file is closed.
            if (!this.calvoBexPromptService.ConfirmClearMemoryProjects())
            {
                return false;
            }

            foreach (GplProject project in this.projectManager.MemoryProjects)
            {
                foreach (GplFile file in project.Files)
                {
                    this.closeFileHelper.Invoke(project, file);
                }
            }

            return true;
        }

        protected override void OnExecute()
        {
            foreach (GplProject project in this.projectManager.MemoryProjects)
            {
                this.executionManager.StopProject(project.Name);
                // Waits for the stop to finish before the project's references are removed and the
                // project is deleted.
                this.WaitCondition(() => !executionManager.IsBackgroundExecuting,15000);

                DeleteProjectCommand.RemoveGpoReferences(this.gpoDataManager, project);
                DeleteProjectCommand.RemoveGplReferences(this.gplProgramFileManager, project);

                this.projectManager.DeleteProject(project);
                // Waits for the deletion before the next project is handled, so projects are
                // deleted one at a time.
                this.WaitCondition(() => !projectManager.IsBackgroundExecuting, 15000);
            }
        }
    }
}
