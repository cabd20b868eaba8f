/*
 * Calls TCSManager.MacroStart when connected, no work is running, and the macro status is Idle or
 * Paused. Execution repeats none of these checks.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroStartCommand

    /// <summary>
    /// Command to start a macro file.
    /// </summary>
    internal class TCSMacroStartCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            if (this.connectionManager.IsConnected)
            {
                // Any other status, Recording among them, falls through to false. Paused is the
                // one status where both this command and the stop command are enabled.
                if (this.tCSManager.MacroStatus == TCSMacroStatus.Idle || this.tCSManager.MacroStatus == TCSMacroStatus.Paused)
                {
                    // The working-source test is reached only after the connection and status
                    // tests have passed.
                    return !this.workingSource.IsRunning;
                }
            }
            return false;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // No state is rechecked before the call, so the status seen by the last CanExecute
            // query is the only guard.
            this.tCSManager.MacroStart();
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroStartCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
