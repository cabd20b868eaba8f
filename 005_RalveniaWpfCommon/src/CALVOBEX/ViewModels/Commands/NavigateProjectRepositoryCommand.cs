/*
 * Opens the selected project repository's folder in Windows Explorer. The selection is read
 * through a delegate on every call, so CanExecute and Execute both see the current selection. The
 * command is disabled while work runs, when nothing is selected, or when the folder does not exist
 * on disk.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Projects;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;
    using System;
    using System.Diagnostics;
    using System.IO;

    internal class NavigateProjectRepositoryCommand : CommandBase
    {
        private readonly IWorkingSource workingSource;
        private readonly Func<ProjectRepository> selectedRepository;

        public NavigateProjectRepositoryCommand(IWorkingSource workingSource, Func<ProjectRepository> selectedRepository)
        {
            this.workingSource = workingSource;
            this.selectedRepository = selectedRepository;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            if (this.workingSource.IsRunning)
            {
                return false;
            }

            var selectedRepository = this.selectedRepository();
            if (selectedRepository == null)
            {
                return false;
            }

            return
                Directory.Exists(selectedRepository.Location);
        }

        protected override void OnExecute()
        {
            var repository = this.selectedRepository();
            if (repository == null)
            {
                return;
            }

            var folderPath = repository.Location;
            // The existence check is repeated because the folder can disappear between the
            // CanExecute query and execution. A missing folder does nothing instead of starting
            // Explorer.
            if (Directory.Exists(folderPath))
            {
                Process.Start("explorer.exe", folderPath);
            }
        }

        #endregion
    }
}
