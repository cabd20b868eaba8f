using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroRunCommand

    /// <summary>
    /// Command to run a macro file.
    /// </summary>
    internal class TCSMacroRunCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // A macro cannot be run while the manager is already executing in the background; this
            // also blocks a second run.
            return this.connectionManager.IsConnected && this.tCSManager.SelectedMacro != null && !this.tCSManager.IsBackgroundExecuting && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The manager runs its own selected macro; this command passes no macro.
            this.tCSManager.ExecuteMacro();
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroRunCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
