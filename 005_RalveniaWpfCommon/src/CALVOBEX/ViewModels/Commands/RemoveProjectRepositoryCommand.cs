/*
 * Unlinks the selected project repository from the project manager once the user has confirmed.
 * CanExecute blocks the command while work is running, when nothing is selected, or when the
 * repository is marked fixed. OnExecute reads the selection again, asks the prompt service for
 * confirmation, and calls UnlinkRepository only on a true answer. The selection is read through a
 * callback, so each call sees the current choice.
 */
using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: RemoveProjectRepositoryCommand

    /// <summary>
    /// Command to remove a project repository.
    /// </summary>
    internal class RemoveProjectRepositoryCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // A running operation returns false before the selection callback is even invoked.
            if (this.workingSource.IsRunning)
                return false;

            ProjectRepository repository = this.selectedRepository();
            if (repository == null)
                return false;

            // Repositories flagged as fixed are never offered for removal, whatever the other
            // conditions are.
            if (repository.IsFixed)
                return false;

            return true;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            ProjectRepository repository = this.selectedRepository();
            // Only the null selection is rechecked here. The fixed flag and the running state are
            // tested only in OnCanExecute.
            if (repository == null)
                return;

            // A false answer from the confirmation prompt leaves the repository linked and the
            // manager untouched.
            if (!this.calvoBexPromptService.ConfirmRepositoryUnlink(repository))
                return;

            this.projectManager.UnlinkRepository(repository);
        }

        #endregion

        #region Private Fields

        private readonly ILanguageService languageService;

        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ProjectManager projectManager;

        private readonly IWorkingSource workingSource;

        /// <summary>
        /// Evaluated afresh on every CanExecute and Execute call, so the command always acts on
        /// whatever is selected at that moment.
        /// </summary>
        private readonly Func<ProjectRepository> selectedRepository;

        #endregion

        #region Constructors

        public RemoveProjectRepositoryCommand(ILanguageService languageService, IGDSPromptService calvoBexPromptService,
                                              ProjectManager projectManager, IWorkingSource workingSource, Func<ProjectRepository> selectedRepository)
        {
            this.languageService = languageService;

            this.calvoBexPromptService = calvoBexPromptService;

            this.projectManager = projectManager;

            this.workingSource = workingSource;

            this.selectedRepository = selectedRepository;
        }

        #endregion
    }

    #endregion
}
