/*
 * Clears the TCS output buffer. The command is enabled only when a controller connection is open,
 * the TCS log text is non-empty, and no other work is running. OnExecute calls ClearBuffer without
 * re-checking these conditions.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.TCS;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    internal class TCSClearOutputCommand : CommandBase
    {
        private readonly ConnectionManager connectionManager;
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        public TCSClearOutputCommand(
            ConnectionManager connectionManager,
            TCSManager tCSManager,
            IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;
            this.tCSManager = tCSManager;
            this.workingSource = workingSource;
        }

        #region CommandBase

        protected override bool OnCanExecute()
        {
            var isConnected = this.connectionManager.IsConnected;
            // Null and empty log text both count as no output, which disables the command.
            var hasOutput = !string.IsNullOrEmpty(this.tCSManager.LogMessages);
            var isRunning = this.workingSource.IsRunning;
            var canExecute = isConnected && hasOutput && !isRunning;
            return
                canExecute;
        }

        protected override void OnExecute()
        {
            // No condition is re-tested here, so the command relies on CanExecute having passed.
            this.tCSManager.ClearBuffer();
        }

        #endregion
    }
}
