using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSResetCommand

    /// <summary>
    /// Command to reset the TCS.
    /// </summary>
    internal class TCSResetCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // Reset is offered only while background execution is in progress, the opposite of Run
            // and Send.
            return this.connectionManager.IsConnected && this.tCSManager.IsBackgroundExecuting && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The manager resets its command channel; the enabled state changes again once it
            // reports no background execution.
            this.tCSManager.Reset();
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSResetCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
