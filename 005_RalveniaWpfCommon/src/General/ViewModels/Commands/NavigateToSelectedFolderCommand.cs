/*
 * Opens the folder currently selected in the active file manager connection by calling
 * NavigateToSelected.
 */
using Ralvenia.Common.Communication.Managers.Files;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class NavigateToSelectedFolderCommand : CommandBase
    {
        private readonly FileManager fileManager;
        private readonly IWorkingSource workingSource;

        public NavigateToSelectedFolderCommand(FileManager fileManager, IWorkingSource workingSource)
        {
            this.fileManager = fileManager;
            this.workingSource = workingSource;
        }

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
            // The entry must exist and be a directory. A null SelectedEntry makes the comparison
            // false, which disables the command.
            return (connection.SelectedEntry?.IsDirectory == true);
        }

        protected override void OnExecute()
        {
            fileManager.NavigateToSelected();
        }
    }
}
