/*
 * Cancels a TCS macro that is being recorded or is paused. CanExecute requires an open connection,
 * a macro status of Recording or Paused, and no other running work. OnExecute calls MacroCancel
 * without checking these again.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.Connection;
    using Ralvenia.Common.Communication.Managers.TCS;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    internal class TCSMacroCancelCommand : CommandBase
    {
        private readonly ConnectionManager connectionManager;
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        public TCSMacroCancelCommand(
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
            // Any TCSMacroStatus value other than Recording or Paused disables the command.
            var isExecuting =
                this.tCSManager.MacroStatus == TCSMacroStatus.Recording ||
                this.tCSManager.MacroStatus == TCSMacroStatus.Paused;
            var isRunning = this.workingSource.IsRunning;
            var canExecute = isConnected && isExecuting && !isRunning;
            return
                canExecute;
        }

        protected override void OnExecute()
        {
            this.tCSManager.MacroCancel();
        }

        #endregion
    }
}
