/*
 * Deletes the selected project in two steps. OnBeforeExecution asks the user to confirm, closes
 * the project's files and keeps the project in selectedProject. OnExecute stops the project if it
 * is in remote memory, releases its active GPO and code files, and asks ProjectManager to delete
 * it. The two static helpers do the release and need no command instance.
 */
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DeleteProjectCommand : BackgroundCommandBase
    {
        public DeleteProjectCommand(ILogService logService, IGDSPromptService calvoBexPromptService, ProjectManager projectManager, GpoDataManager gpoDataManager, GplProgramFileManager gplProgramFileManager,
            ExecutionManager executionManager, IWorkingSource workingSource, Func<GplProject> getSelectedProject, Func<GplFile> getSelectedFile, Action<GplProject, GplFile> closeFileHelper) : base(logService)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
            this.closeFileHelper = closeFileHelper;
        }

        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;
        private readonly Action<GplProject, GplFile> closeFileHelper;

        protected override bool OnCanExecute()
        {
            var project = this.getSelectedProject();
            var file = this.getSelectedFile();
            // The command is on only when a project is selected and no file is selected, so
            // choosing a file inside the project turns delete off.
            return !this.workingSource.IsRunning && project != null && file == null;
        }

        /// <summary>
        /// Set in OnBeforeExecution and read in OnExecute. The delete therefore acts on the project
        /// the user confirmed, even if the selection changes between the two calls.
        /// </summary>
        private GplProject selectedProject;
        protected override bool OnBeforeExecution()
        {
            this.selectedProject = this.getSelectedProject();

            if (this.selectedProject is null)
            {
                return false;
            }

            if (!this.calvoBexPromptService.ConfirmProjectDelete(this.selectedProject))
            {
                return false;
            }

            // Files are closed only after the user confirms. Declining returns false before any
            // file is touched.
            foreach (var file in this.selectedProject.Files)
            {
                this.closeFileHelper(this.selectedProject, file);
            }

            return true;
        }

        protected override void OnExecute()
        {
            var project = this.selectedProject;

            if (project is null)
            {
                return;
            }

            // A project in remote memory is stopped first. The wait for the execution manager's
            // background work to end is bounded by the 15000 argument.
            if (project.Source == ProjectSource.RemoteMemory)
            {
                this.executionManager.StopProject(project.Name);
                this.WaitCondition(() => !this.executionManager.IsBackgroundExecuting, 15000);
            }

            // Active files are released only for remote-memory and local projects. A project from
            // any other source goes straight to DeleteProject.
            if (project.Source == ProjectSource.RemoteMemory || project.Source == ProjectSource.Local)
            {
                RemoveGpoReferences(this.gpoDataManager, project);
                RemoveGplReferences(this.gplProgramFileManager, project);
            }

            this.projectManager.DeleteProject(project);
        }

        /// <summary>
        /// Releases each GPO file of project that gpoDataManager reports as active. ToArray takes a
        /// copy of the filtered files first, so the loop does not walk project.Files while
        /// ReleaseFile runs.
        /// </summary>
        public static void RemoveGpoReferences(GpoDataManager gpoDataManager, GplProject project)
        {
            foreach (var file in project.Files.Where(f => f.Kind == GplFileType.Gpo).ToArray())
            {
                if (gpoDataManager.IsActive(project, file))
                {
                    gpoDataManager.ReleaseFile(project, file);
                }
            }
        }
        /// <summary>
        /// Does the same as RemoveGpoReferences for code files, through gplProgramFileManager, with
        /// the same ToArray copy before the loop.
        /// </summary>
        public static void RemoveGplReferences(GplProgramFileManager gplProgramFileManager, GplProject project)
        {
            foreach (var file in project.Files.Where(f => f.Kind == GplFileType.Code).ToArray())
            {
                if (gplProgramFileManager.IsActive(project, file))
                {
                    gplProgramFileManager.ReleaseFile(project, file);
                }
            }
        }
    }
}
