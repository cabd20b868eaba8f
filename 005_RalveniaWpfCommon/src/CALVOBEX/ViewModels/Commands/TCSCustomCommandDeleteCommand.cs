/*
 * Deletes the currently selected TCS custom command after the user confirms it by name. CanExecute
 * needs an open connection, a selected custom command and no running work. OnExecute reads the
 * selection again, asks ConfirmDeleteTCSCommand with the command's name, and on agreement calls
 * DeletedCustomCommand on the manager.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.TCS;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Prompt;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    internal class TCSCustomCommandDeleteCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        public TCSCustomCommandDeleteCommand(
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
            // The selection is read again because it may have changed since CanExecute. Null
            // returns silently.
            var tCSCommand = this.tCSManager.SelectedCustomCommand;
            if (tCSCommand == null)
            {
                return;
            }

            // A false answer leaves the command in place and returns without any message.
            if (!this.calvoBexPromptService.ConfirmDeleteTCSCommand(tCSCommand.Name))
            {
                return;
            }

            // DeletedCustomCommand is called without the command object, so which command it
            // removes is decided inside TCSManager.
            this.tCSManager.DeletedCustomCommand();
        }

        #endregion
    }
}
