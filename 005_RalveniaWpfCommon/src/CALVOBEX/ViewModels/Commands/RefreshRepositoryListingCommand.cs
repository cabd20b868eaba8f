/*
 * Refreshes the selected project repository. CanExecute needs a selected repository and no running
 * work. OnExecute reads the selection again, passes every file of every project in it to the
 * injected close callback, and only then asks the project manager to refresh the repository. The
 * repository comes from a callback on each call, so the command always acts on the current
 * selection rather than one fixed at construction.
 */
using System;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: RefreshRepositoryListingCommand

    /// <summary>
    /// Command to refresh project repositories.
    /// </summary>
    internal class RefreshRepositoryListingCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // Both conditions are re-read on every query, and either one disables the command: a
            // null selection or a running working source.
            return this.selectedRepository() != null && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            ProjectRepository repository = this.selectedRepository();
            // A null selection here ends execution before any file is closed or any refresh is
            // requested.
            if (repository == null)
                return;

            foreach (var project in repository.Projects)
            {
                foreach (var file in project.Files)
                {
                    // Each file is passed along with its owning project, and the whole loop
                    // finishes before RefreshRepository is called.
                    this.closeFileHelper(project, file);
                }
            }

            this.projectManager.RefreshRepository(repository);
        }

        #endregion

        #region Private Fields

        private readonly ProjectManager projectManager;

        private readonly IWorkingSource workingSource;

        private readonly Func<ProjectRepository> selectedRepository;

        /// <summary>
        /// Called once for each project and file pair in the repository being refreshed. The caller
        /// that builds the command decides what it does.
        /// </summary>
        private readonly Action<GplProject, GplFile> closeFileHelper;

        #endregion

        #region Constructors

        public RefreshRepositoryListingCommand(ProjectManager projectManager, IWorkingSource workingSource, Func<ProjectRepository> selectedRepository, Action<GplProject, GplFile> closeFileHelper)
        {
            this.projectManager = projectManager;

            this.workingSource = workingSource;

            this.selectedRepository = selectedRepository;

            this.closeFileHelper = closeFileHelper;
        }

        #endregion
    }

    #endregion
}
