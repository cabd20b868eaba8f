/*
 * Exports the selected TCS custom command to a file the user chooses. CanExecute uses the same
 * three conditions as the delete command: an open connection, a selected command and no running
 * work. OnExecute opens a save dialog restricted to the .custom extension and suggests the
 * command's FileName. It then passes the command and the chosen path to CommandExport.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.TCS;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    internal class TCSCustomCommandExportCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        public TCSCustomCommandExportCommand(
            IGDSPromptService calvoBexPromptService,
            ConnectionManager connectionManager,
            TCSManager tCSManager,
            IWorkingSource workingSource)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.tCSManager = tCSManager;
            this.workingSource = workingSource;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            var isConnected = this.connectionManager.IsConnected;
            var hasSelectedCommand = this.tCSManager.SelectedCustomCommand != null;
            var isReady = !this.workingSource.IsRunning;
            var canExecute = isConnected && hasSelectedCommand && isReady;
            return
                canExecute;
        }

        protected override void OnExecute()
        {
            // The selection is read again at execution time, and a null selection ends the command
            // before any dialog opens.
            var tCSCommand = this.tCSManager.SelectedCustomCommand;
            if (tCSCommand == null)
            {
                return;
            }

            // The filter-name and extension arrays each hold one entry, so only .custom files are
            // offered. .custom is also the default extension.
            if (!this.calvoBexPromptService.SelectOutputFile(
                    "CALVOBEX_TCSCustomCommandExportCommand_Title",
                    new[]
                    {
                        "CALVOBEX_TCSCustomCommand_CommandFile"
                    },
                    new[]
                    {
                        ".custom",
                    },
                    ".custom",
                    tCSCommand.FileName,
                    out var destFileName))
            {
                // Cancelling the dialog returns before CommandExport, so no file is written.
                return;
            }

            this.tCSManager.CommandExport(tCSCommand, destFileName);
        }

        #endregion
    }
}
