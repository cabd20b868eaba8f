/*
 * Password-protects a file in a local project. CanExecute allows this only when four conditions
 * hold: no background work is running, the project's source is Local, a file is selected, and that
 * file is not already Protected, Binary or Compiled. On execution the prompt service collects a
 * password and an author. If the user confirms, the file is first closed through the owner's
 * helper, and then ProjectManager.ProtectFile is called with the author and password.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ProtectProjectFileCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;

        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getSelectedFile;
        private readonly Action<GplProject, GplFile> closeFileHelper;

        public ProtectProjectFileCommand(ILanguageService languageService,
                                         IGDSPromptService calvoBexPromptService,
                                         ProjectManager projectManager,
                                         IWorkingSource workingSource,
                                         System.Func<GplProject> getSelectedProject,
                                         System.Func<GplFile> getSelectedFile,
                                         System.Action<GplProject, GplFile> closeFileHelper)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.projectManager = projectManager;
            this.workingSource = workingSource;

            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
            this.closeFileHelper = closeFileHelper;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();

            // For example, a selected file of another kind in a Local project enables the command.
            // The same file in a non-Local project, or a file whose Kind is Protected, disables
            // it.
            return !workingSource.IsRunning && project != null && project.Source == ProjectSource.Local && file != null &&
                   file.Kind != GplFileType.Protected && file.Kind != GplFileType.Binary && file.Kind != GplFileType.Compiled;
        }

        protected override void OnExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();

            if (project == null || file == null)
            {
                return;
            }

            // When ShowProtectionUI returns false, nothing is closed and the project is left
            // unchanged.
            if (!calvoBexPromptService.ShowProtectionUI(file.Name, out string password, out string author))
            {
                return;
            }

            // The file is closed before ProtectFile is called, so it is no longer open in an
            // editor while the project manager works on it.
            closeFileHelper(project, file);

            projectManager.ProtectFile(project, file, author, password);
        }
    }
}
