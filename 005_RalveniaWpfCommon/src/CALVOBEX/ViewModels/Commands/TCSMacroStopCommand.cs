/*
 * Calls TCSManager.MacroStop when connected, no work is running, and the macro status is Recording
 * or Paused. Execution repeats none of these checks.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroStopCommand

    /// <summary>
    /// Command to stop a macro file.
    /// </summary>
    internal class TCSMacroStopCommand : Ralvenia.Common.Core.Util.CommandBase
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
                // Idle, or any status other than these two, falls through to false. Paused also
                // enables the start command, so from Paused both resume and stop are offered.
                if (this.tCSManager.MacroStatus == TCSMacroStatus.Recording || this.tCSManager.MacroStatus == TCSMacroStatus.Paused)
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
            // The status is not read again before MacroStop is called.
            this.tCSManager.MacroStop();
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroStopCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
