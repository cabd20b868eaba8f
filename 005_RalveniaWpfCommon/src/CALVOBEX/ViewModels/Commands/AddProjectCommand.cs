/*
 * Creates a new project from a user prompt. OnExecute picks a starting repository, then asks the
 * prompt service for a name, a destination and a project mode. A name that already exists in that
 * destination makes it throw; otherwise it gives the chosen mode to the default project generator
 * and asks ProjectManager to create the project. The command is disabled while the shared working
 * source reports it is running.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.DefaultProject;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class AddProjectCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IGDSDefaultProjectGenerator defaultProjectGenerator;
        private readonly ConnectionManager connectionManager;
        private readonly ProjectManager projectManager;
        /// <summary>
        /// Invoked on each execution, so it returns the repository selected at that moment, which
        /// may be null.
        /// </summary>
        private readonly Func<ProjectRepository> getSelectedRepository;
        private readonly IWorkingSource workingSource;

        public AddProjectCommand(
            ILanguageService languageService,
            IGDSPromptService calvoBexPromptService,
            IGDSDefaultProjectGenerator defaultProjectGenerator,
            ConnectionManager connectionManager,
            ProjectManager projectManager,
            Func<ProjectRepository> getSelectedRepository,
            IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.defaultProjectGenerator = defaultProjectGenerator;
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
            ProjectRepository initialRepository = getSelectedRepository();
            if (initialRepository == null)
            {
                // With nothing selected, the prompt starts from the first Local repository; if
                // there is none, initialRepository stays null and is passed on as null.
                initialRepository = projectManager.Repositories.FirstOrDefault(r => r.Source == ProjectSource.Local);
            }

            bool isConnected = connectionManager.IsConnected;

            // A false return means the user cancelled, and nothing is created; on true the out
            // values carry the name, the target repository and the project mode.
            if (!calvoBexPromptService.ShowCreateProjectUI(isConnected, true, string.Empty, initialRepository, out string projectName, out ProjectRepository destinationRepository, out DefaultProjectType projectMode))
            {
                return;
            }

            // Se esiste già un progetto con lo stesso nome nella stessa destinazione
            bool exist = projectManager.DoesProjectExist(destinationRepository, projectName);
            if (exist)
            {
                string destinationRepositoryName = destinationRepository.Alias;
                // A duplicate is rejected with an InvalidOperationException whose localized
                // message is formatted with the project name and the destination alias, so
                // CreateNewProject is never reached.
                throw new InvalidOperationException(string.Format(languageService.GetLanguageText("CALVOBEX_GplProject_AlreadyExists_Message"), projectName, destinationRepositoryName));
            }

            // Set before CreateNewProject, so the generator already holds the mode picked in this
            // prompt when creation runs.
            defaultProjectGenerator.ProjectMode = projectMode;
            projectManager.CreateNewProject(destinationRepository, projectName);
        }
    }
}
