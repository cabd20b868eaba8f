/*
 * Renames the selected GPL project after asking for a new name. The project comes from a delegate.
 * OnCanExecute refuses while work runs or nothing is selected, and for projects whose source is
 * RemoteMemory also while the execution manager reports the project running. OnExecute checks the
 * new name against the project's repository, closes every file of the project through the supplied
 * helper, then asks ProjectManager to rename it.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Execution;
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;
    using System;

    public class RenameProjectCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ProjectManager projectManager;
        private readonly ExecutionManager executionManager;

        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Supplies the project at call time. A null result makes OnCanExecute return false and
        /// OnExecute return early.
        /// </summary>
        private readonly Func<GplProject> getSelectedProject;
        /// <summary>
        /// Invoked once per project file before the rename. What closing a file does is up to
        /// whoever supplies the delegate.
        /// </summary>
        private readonly Action<GplProject, GplFile> closeFileHelper;

        public RenameProjectCommand(
            ILanguageService languageService,
            IGDSPromptService calvoBexPromptService,
            ProjectManager projectManager,
            ExecutionManager executionManager,
            IWorkingSource workingSource,
            Func<GplProject> getSelectedProject,
            Action<GplProject, GplFile> closeFileHelper)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;

            this.projectManager = projectManager;
            this.executionManager = executionManager;

            this.workingSource = workingSource;
            this.getSelectedProject = getSelectedProject;
            this.closeFileHelper = closeFileHelper;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            var selectedProject = this.getSelectedProject();
            if (this.workingSource.IsRunning || selectedProject == null)
            {
                return false;
            }

            // Projects from any source other than RemoteMemory can be renamed whatever their
            // execution state. Only RemoteMemory projects are checked with the execution manager,
            // by name.
            if (selectedProject.Source != ProjectSource.RemoteMemory)
            {
                return true;
            }

            var isProjectRunning = this.executionManager.IsProjectRunning(selectedProject.Name);
            return !isProjectRunning;
        }

        protected override void OnExecute()
        {
            var gPLProject = this.getSelectedProject();
            if (gPLProject == null)
            {
                return;
            }

            // The prompt receives the current name. A false return is a cancel and leaves the
            // project untouched.
            if (!this.calvoBexPromptService.ShowRenameProjectUI(gPLProject.Name, out var newProjectName))
            {
                return;
            }

            // Make sure not overwriting something
            var nameAlreadyExists = this.projectManager.DoesProjectExist(gPLProject.Repository, newProjectName);
            if (nameAlreadyExists)
            {
                var repositoryAlias = gPLProject.Repository.Alias;

                // The format receives {0} as the new name and {1} as the repository alias. No
                // files have been closed yet when this throws.
                throw new InvalidOperationException(
                    string.Format(
                        this.languageService.GetLanguageText("CALVOBEX_GplProject_AlreadyExists_Message"),
                        newProjectName,
                        repositoryAlias));
            }

            // All files are closed before RenameProject is called, so if the rename itself fails,
            // the files stay closed.
            foreach (var gPLFile in gPLProject.Files)
            {
                this.closeFileHelper(gPLProject, gPLFile);
            }

            this.projectManager.RenameProject(gPLProject, newProjectName);
        }

        #endregion
    }
}
