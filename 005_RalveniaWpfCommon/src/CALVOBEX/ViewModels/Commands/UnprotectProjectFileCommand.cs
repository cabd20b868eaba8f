/*
 * Removes protection from a Protected file in a local project. CanExecute requires three things:
 * no running background work, a Local project, and a selected file whose Kind is Protected.
 * OnExecute refreshes a stale project cache and then posts ShowUnprotectUI to the application
 * dispatcher. That method reads the author and the original file name from the protected copy in
 * the cache folder, then asks the user to confirm and choose a name. It then either warns that the
 * original name already exists in the project or calls ProjectManager.UnprotectFile.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Protection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System.IO;
using System.Linq;
using System.Windows;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class UnprotectProjectFileCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IProtectionService protectionService;
        private readonly ProjectManager projectManager;
        private readonly IWorkingSource workingSource;

        private readonly System.Func<GplProject> getSelectedProject;
        private readonly System.Func<GplFile> getSelectedFile;

        public UnprotectProjectFileCommand(ILogService logService,
                                           ILanguageService languageService,
                                           IGDSPromptService calvoBexPromptService,
                                           IProtectionService protectionService,
                                           ProjectManager projectManager,
                                           IWorkingSource workingSource,
                                           System.Func<GplProject> getSelectedProject,
                                           System.Func<GplFile> getSelectedFile)
            : base(logService)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.protectionService = protectionService;
            this.projectManager = projectManager;
            this.workingSource = workingSource;

            this.getSelectedProject = getSelectedProject;
            this.getSelectedFile = getSelectedFile;
        }

        protected override bool OnCanExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();

            return !workingSource.IsRunning && project != null && project.Source == ProjectSource.Local && file != null && file.Kind == GplFileType.Protected;
        }

        protected override void OnExecute()
        {
            var project = getSelectedProject();
            var file = getSelectedFile();

            if (project == null || file == null)
            {
                return;
            }

            // ShowUnprotectUI reads the protected file from project.CachePath, so a stale cache is
            // refreshed first, with 20000 passed as UpdateCache's second argument.
            if (!project.IsCacheValid)
            {
                projectManager.UpdateCache(project, 20000);
            }

            // The lambda captures the project and file read above, so the dialog works on them
            // even if the selection changes before the dispatcher runs it.
            Application.Current.Dispatcher.SafeBeginInvoke(new System.Action(() => { ShowUnprotectUI(project, file); }));
        }

        private void ShowUnprotectUI(GplProject project, GplFile file)
        {
            // The protected copy is located by joining the cache folder with the file's own name.
            var protectedPath = Path.Combine(project.CachePath, file.Name);
            protectionService.GetProtectedFileDetails(protectedPath, out string author, out string originalFile);

            // When ShowUnprotectionUI returns false, the method ends with the project unchanged.
            if (!calvoBexPromptService.ShowUnprotectionUI(file.Name, author, out string newName))
            {
                return;
            }

            // Warn if that file exists already
            if (project.Files.Any(f => string.Compare(f.Name, originalFile, true) == 0))
            {
                // The existence check compares against originalFile and ignores case, so an
                // existing 'main.gpl' blocks restoring 'Main.gpl'. The newName returned by the
                // dialog is not checked here.
                calvoBexPromptService.NotifyFileExists(project, originalFile);
            }
            else
            {
                // UnprotectFile receives both the dialog's newName and the originalFile read from
                // the protected file's details.
                projectManager.UnprotectFile(project, file, newName, originalFile);
            }
        }
    }
}
