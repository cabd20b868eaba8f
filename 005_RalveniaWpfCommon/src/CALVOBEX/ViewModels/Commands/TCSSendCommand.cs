using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSSendCommand

    /// <summary>
    /// Command to send a command to the TCS.
    /// </summary>
    internal class TCSSendCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // Sending needs non-empty command text and no background execution, so one command
            // cannot overlap another.
            return this.connectionManager.IsConnected && !string.IsNullOrEmpty(this.tCSManager.CommandText) && !this.tCSManager.IsBackgroundExecuting && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The manager sends its own current CommandText; this command passes no text.
            this.tCSManager.SendCommand();
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSSendCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
