/*
 * Moves the selected file manager connection up one folder by calling NavigateToParent.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class NavigateToFolderParentCommand : CommandBase
    {
        private readonly FileManager fileManager;
        private readonly IWorkingSource workingSource;

        public NavigateToFolderParentCommand(FileManager fileManager, IWorkingSource workingSource)
        {
            this.fileManager = fileManager;
            this.workingSource = workingSource;
        }

        /// <summary>
        /// Enabled only when no work is running, an active connection is selected and that
        /// connection is not already at its root folder, so the parent step has somewhere to go.
        /// </summary>
        protected override bool OnCanExecute()
        {
            if (workingSource.IsRunning)
            {
                return false;
            }
            IFileManagerConnection connection = fileManager.SelectedConnection;
            if ((connection == null) || !connection.IsActive)
            {
                return false;
            }
            return !connection.IsRootFolder;
        }

        protected override void OnExecute()
        {
            fileManager.NavigateToParent();
        }
    }
}
