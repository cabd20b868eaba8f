/*
 * Imports a project folder into a repository. The source and destination come either from an
 * ImportProjectArguments command parameter, with no prompts, or from a folder picker followed by a
 * repository selection prompt. Both paths take the project name from the last segment of the path.
 * An existing project with that name in the destination makes the command throw before
 * ProjectManager.ImportProject runs.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.IO;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class ImportProjectCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        private readonly Func<ProjectRepository> getSelectedRepository;
        private readonly IWorkingSource workingSource;

        public ImportProjectCommand(
            ILanguageService languageService,
            IGDSPromptService calvoBexPromptService,
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            Func<ProjectRepository> getSelectedRepository,
            IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.projectManager = projectManager;
            this.getSelectedRepository = getSelectedRepository;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return !this.workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            string projectFolderOrArchiveFile;
            ProjectRepository destinationRepository;
            string projectName;

            // Supplying ImportProjectArguments skips both prompts, so the caller must provide a
            // usable path and repository.
            if (this.CommandParameter is ImportProjectArguments arguments)
            {
                projectFolderOrArchiveFile = arguments.ProjectFolderOrArchiveFile;
                destinationRepository = arguments.Repository;
                // DirectoryInfo.Name gives the last path segment; for example, C:\In\Cell yields
                // Cell, which becomes the imported project's name.
                projectName = new DirectoryInfo(projectFolderOrArchiveFile).Name;
            }
            else
            {
                if (!calvoBexPromptService.SelectDirectory("CALVOBEX_ImportGplProjectToFolderCommand_Title", out projectFolderOrArchiveFile))
                    return;

                bool isConnected = connectionManager.IsConnected;
                projectName = new DirectoryInfo(projectFolderOrArchiveFile).Name;
                // The currently selected repository is offered as the starting choice in the
                // source prompt; a false return from that prompt means cancellation.
                ProjectRepository localRepository = getSelectedRepository.Invoke();

                if (!calvoBexPromptService.ShowSelectSourceUI(isConnected, projectName, localRepository, out destinationRepository))
                    return;
            }

            bool exist = projectManager.DoesProjectExist(destinationRepository, projectName);
            if (exist)
            {
                string destinationRepositoryName = destinationRepository.Alias;
                // Same duplicate rule as project creation: the localized message is formatted with
                // the name and the destination alias, and no import takes place.
                throw new InvalidOperationException(string.Format(languageService.GetLanguageText("CALVOBEX_GplProject_AlreadyExists_Message"), projectName, destinationRepositoryName));
            }

            projectManager.ImportProject(projectFolderOrArchiveFile, destinationRepository, true);
        }
    }
}
