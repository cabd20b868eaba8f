using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroPauseCommand

    /// <summary>
    /// Command to pause a macro file.
    /// </summary>
    internal class TCSMacroPauseCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // Pause is only offered while a macro is running, so pausing a paused or stopped macro
            // is not possible.
            return this.connectionManager.IsConnected && this.tCSManager.MacroStatus == TCSMacroStatus.Recording && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The manager sends the pause; status changes come from the manager.
            this.tCSManager.MacroPause();
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroPauseCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
