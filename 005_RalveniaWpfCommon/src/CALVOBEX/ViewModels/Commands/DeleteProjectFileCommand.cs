/*
 * Deletes the selected file from the selected project after the user confirms. Both the project
 * and the file come from delegates that are read on every call, so OnCanExecute and OnExecute each
 * see the current selection. Execution closes the file through the supplied helper and releases
 * any active data reader for object or code files. It then deletes the file through ProjectManager
 * and finally removes it from compilation results and error reports.
 */
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DeleteProjectFileCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly ProjectManager projectManager;
        private readonly GpoDataManager gpoDataManager;
        private readonly GplProgramFileManager gplProgramFileManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;
        /// <summary>
        /// Called first in OnExecute with the project and file about to be deleted; what closing
        /// involves is left to the caller that supplies it.
        /// </summary>
        private readonly Action<GplProject, GplFile> closeFileHelper;

        public DeleteProjectFileCommand(
            IGDSPromptService calvoBexPromptService,
            IProjectCompilationHelper projectCompilationHelper,
            ProjectManager projectManager,
            GpoDataManager gpoDataManager,
            GplProgramFileManager gplProgramFileManager,
            ExecutionManager executionManager,
            IWorkingSource workingSource,
            Func<GplProject> getSelectedProject,
            Func<GplFile> getSelectedFile,
            Action<GplProject, GplFile> closeFileHelper)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.projectManager = projectManager;
            this.gpoDataManager = gpoDataManager;
            this.gplProgramFileManager = gplProgramFileManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
            this.closeFileHelper = closeFileHelper;
        }

        protected override bool OnCanExecute()
        {
            GplProject project = getSelectedProject();
            GplFile file = getSelectedFile();
            if (workingSource.IsRunning || project == null || file == null)
            {
                return false;
            }

            // Se il progetto è remoto non deve essere in esecuzione
            return project.Source == ProjectSource.RemoteMemory ? !executionManager.IsProjectRunning(project.Name) : true;
        }

        protected override void OnExecute()
        {
            GplProject project = getSelectedProject();
            GplFile file = getSelectedFile();
            // Selection is read again here because it can change after OnCanExecute ran; a missing
            // project or file makes the call a no-op.
            if (project == null || file == null)
            {
                return;
            }

            // A declined confirmation ends the command before anything is closed or released.
            if (!calvoBexPromptService.ConfirmProjectFileDelete(project, file))
            {
                return;
            }

            closeFileHelper(project, file);

            // The release step depends on the file kind. Object files go through GpoDataManager
            // and Code files through GplProgramFileManager, and only when that manager reports the
            // file active; other kinds skip both.
            if (file.Kind == GplFileType.Object && gpoDataManager.IsActive(project, file))
            {
                // Se il global è attivo prima di eliminarlo dal progetto ne rilascio la lettura
                gpoDataManager.ReleaseFile(project, file);
            }

            if (file.Kind == GplFileType.Code && gplProgramFileManager.IsActive(project, file))
            {
                gplProgramFileManager.ReleaseFile(project, file);
            }

            // Cancello il file
            projectManager.DeleteProjectFile(project, file);

            // Eliminazione da compilati e segnalazioni di errori
            projectCompilationHelper.Remove(project, file);
        }
    }
}
