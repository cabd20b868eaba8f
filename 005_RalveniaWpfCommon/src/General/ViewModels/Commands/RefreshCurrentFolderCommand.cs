/*
 * Reloads the folder listing of the selected file manager connection by calling Refresh.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class RefreshCurrentFolderCommand : CommandBase
    {
        private readonly FileManager fileManager;
        private readonly IWorkingSource workingSource;

        public RefreshCurrentFolderCommand(FileManager fileManager, IWorkingSource workingSource)
        {
            this.fileManager = fileManager;
            this.workingSource = workingSource;
        }

        /// <summary>
        /// Enabled whenever no work is running and the selected connection exists and is active.
        /// Unlike the navigation commands, no entry or folder condition applies.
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
            return true;
        }

        protected override void OnExecute()
        {
            fileManager.Refresh();
        }
    }
}
