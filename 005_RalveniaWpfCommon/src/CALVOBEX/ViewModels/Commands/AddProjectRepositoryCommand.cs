/*
 * Links a local project repository after the user picks an alias and a location in a prompt, and
 * refuses duplicates. OnCanExecute keeps the command disabled while the shared working source
 * reports a running job. OnExecute shows the selection UI, checks ProjectManager.Repositories for
 * a clash, and only then calls LinkLocalRepository.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;
    using System;
    using System.Linq;

    internal class AddProjectRepositoryCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;

        public AddProjectRepositoryCommand(
            ILanguageService languageService,
            IGDSPromptService calvoBexPromptService,
            ProjectManager projectManager,
            IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.workingSource = workingSource;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            return !this.workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            // A false return means the user cancelled, so nothing is linked and no error is
            // raised.
            if (!this.calvoBexPromptService.ShowSelectProjectRepositoryUI(out var repositoryAlias, out var repositoryLocation))
            {
                return;
            }

            // A match on either the alias or the location counts as a duplicate. For example, a
            // new alias pointing at an already linked folder is still rejected. object.Equals also
            // accepts nulls on either side.
            var alreadyExists =
                this.projectManager.Repositories.Any(
                    r =>
                    object.Equals(repositoryAlias, r.Alias) ||
                    object.Equals(repositoryLocation, r.Location));
            if (alreadyExists)
            {
                // The localized text is a format string whose {0} receives the alias, and the
                // thrown exception carries that message out of OnExecute.
                var format = this.languageService.GetLanguageText("CALVOBEX_GplRepository_AlreadyExists_Message");
                var message = string.Format(format, repositoryAlias);
                throw new InvalidOperationException(message);
            }

            this.projectManager.LinkLocalRepository(repositoryAlias, repositoryLocation);
        }

        #endregion
    }
}
