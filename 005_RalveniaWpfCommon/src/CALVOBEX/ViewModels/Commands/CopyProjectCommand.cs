/*
 * Copies a project from one repository to another, or one file from one project to another, and
 * asks the user before anything is overwritten. The injected delegates supply the selected project
 * and repository, and each run calls them again, so it acts on the current selection. OnExecute
 * opens a dialog for a new name and a destination. CopyProject keeps the source name for a given
 * destination. CopyProjectFile copies into another project. Both project copies refuse a project
 * with unsaved changes. In both, a name clash with a busy project in remote memory stops the copy,
 * and the replaced project's files are closed through closeFileHelper before ProjectManager
 * copies.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Naming;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class CopyProjectCommand : CommandBase
    {
        /// <summary>
        /// The constructor only stores its arguments. The three delegates are called later, when a
        /// command runs, so they report the selection at that time and not at construction.
        /// </summary>
        public CopyProjectCommand(ILanguageService languageService, ILogService logService, IGplNameService gplNameService,
            IGDSPromptService calvoBexPromptService, ConnectionManager connectionManager, ProjectManager projectManager, ExecutionManager executionManager, IWorkingSource workingSource,
            Func<GplProject> getSelectedProject, Func<ProjectRepository> getSelectedRepository, Action<GplProject, GplFile> closeFileHelper)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.gplNameService = gplNameService;

            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.projectManager = projectManager;
            this.executionManager = executionManager;
            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.getSelectedRepository = getSelectedRepository;
            this.closeFileHelper = closeFileHelper;
        }

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGplNameService gplNameService;

        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;
        private readonly IWorkingSource workingSource;
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<ProjectRepository> getSelectedRepository;
        /// <summary>
        /// Called with the target project and each of its files before ProjectManager copies over
        /// them.
        /// </summary>
        private readonly Action<GplProject, GplFile> closeFileHelper;

        protected override bool OnCanExecute()
        {
            // The command is off while the working source runs or when no project is selected. A
            // modified project still turns it on; OnExecute then rejects it with a notice.
            return !this.workingSource.IsRunning && this.getSelectedProject() != null;
        }

        protected override void OnExecute()
        {
            // retrieve the selected project
            var project = this.getSelectedProject();
            // The delegate is called again here, and the selection may have become empty since
            // OnCanExecute.
            if (project is null)
            {
                return;
            }
            if (project.IsModified)
            {
                // cannot copy modified projects, so ask to save it
                this.calvoBexPromptService.NotifyCannotCopyProjectNotSaved(project.Name);
                return;
            }

            // retrieve the selected repository
            var sourceRepository = this.getSelectedRepository();

            // determines is connected
            var isConnected = this.connectionManager.IsConnected;

            // prompt the user for up the project name, repository (if connected) and default project
            if (!this.calvoBexPromptService.ShowCopyProjectUI(isConnected, false, project.Name, sourceRepository, out String newProjectName, out var destinationRepository, out var newDefaultType))
            {
                return;
            }

            // A clash is found in two steps. ProjectManager is asked first, then
            // destinationRepository.Projects is searched for the name. If ProjectManager reports a
            // clash but no project in that list matches, the copy goes ahead without confirmation
            // and without closing files.
            if (this.projectManager.DoesProjectExist(destinationRepository, newProjectName))
            {
                // the project name is in use, so check if the project is running
                if (destinationRepository.Source == ProjectSource.RemoteMemory && this.executionManager.IsProjectRunning(newProjectName))
                {
                    this.calvoBexPromptService.NotifyProjectRunning(newProjectName);
                    return;
                }

                // String.Compare with ignoreCase set to true, so "Demo" and "demo" count as the
                // same name.
                var destinationProject = destinationRepository.Projects.FirstOrDefault(p => String.Compare(p.Name, newProjectName, true) == 0);
                if (destinationProject != null)
                {
                    if (!this.calvoBexPromptService.ConfirmProjectCopy(destinationProject))
                    {
                        // is the user doesn't want the substitution, just cancel
                        return;
                    }

                    // Every file of the project being replaced is closed before the copy.
                    foreach (var file in destinationProject.Files)
                    {
                        this.closeFileHelper(destinationProject, file);
                    }
                }
            }

            // so copy the project
            this.projectManager.CopyProject(project, destinationRepository, newProjectName);
        }


        /// <summary>
        /// Copies project into destinationRepository under its own name, with no naming dialog. If
        /// the repository already contains this project, nothing is done.
        /// </summary>
        public void CopyProject(GplProject project, ProjectRepository destinationRepository)
        {
            if (destinationRepository.Projects.Contains(project))
            {
                return;
            }

            if (project.IsModified)
            {
                // cannot copy modified projects, so ask to save it
                this.calvoBexPromptService.NotifyCannotCopyProjectNotSaved(project.Name);
                return;
            }
            // Unlike OnExecute, the match must also have the repository's Source. A project with
            // the same name but another Source in that list is not treated as the target.
            var destinationProject = destinationRepository.Projects.Where(p => String.Compare(p.Name, project.Name, true) == 0 && p.Source == destinationRepository.Source).FirstOrDefault();
            if (destinationProject != null)
            {
                // the project name is in use, so check if the project is running
                if (destinationRepository.Source == ProjectSource.RemoteMemory && !this.executionManager.IsProjectIdle(project.Name))
                {
                    this.calvoBexPromptService.NotifyProjectRunning(project.Name);
                    return;
                }

                if (!this.calvoBexPromptService.ConfirmProjectCopy(destinationProject))
                {
                    // the user said no, so do not copy the project
                    return;
                }

                // The files of the project being replaced are closed before ProjectManager
                // overwrites it.
                foreach (var file in destinationProject.Files)
                {
                    this.closeFileHelper(destinationProject, file);
                }
            }

            // so copy the project
            this.projectManager.CopyProject(project, destinationRepository, project.Name);
        }

        /// <summary>
        /// Finds the source project by searching ProjectManager.Projects for the one whose Files
        /// contains sourceFile. If no project owns the file, or destinationProject already owns it,
        /// nothing happens. If the destination has a file with the same name (case ignored), the
        /// user must confirm, and that file is closed before CopyFileToProject replaces it.
        /// </summary>
        public void CopyProjectFile(GplProject destinationProject, GplFile sourceFile)
        {
            var sourceProject = this.projectManager.Projects.FirstOrDefault(p => p.Files.Contains(sourceFile));
            if (sourceProject is null || sourceProject == destinationProject)
            {
                return;
            }

            // check if there is a file in the destination project with the same name
            var destinationFile = destinationProject.Files.FirstOrDefault(f => String.Compare(f.Name, sourceFile.Name, true) == 0);
            if (destinationFile != null)
            {
                // yes, there is, so ask the user for confirmation to overwrite the file
                if (!this.calvoBexPromptService.ConfirmOverwriteProjectFile(destinationProject, sourceFile.Name))
                {
                    return;
                }

                // close the destination active files
                this.closeFileHelper(destinationProject, destinationFile);
            }

            // copy the file to the project
            this.projectManager.CopyFileToProject(sourceProject, sourceFile, destinationProject);
        }
    }
}
