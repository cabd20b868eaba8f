/*
 * Deletes the selected TCS macro after the user confirms. CanExecute needs a connection, a
 * selected macro and no running work. Execution reads the selection again and passes only the
 * macro's name to the confirmation prompt. On agreement it calls MacroDelete, which takes no
 * argument, so TCSManager decides which macro is removed.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroDeleteCommand

    /// <summary>
    /// Command to delete a macro file.
    /// </summary>
    internal class TCSMacroDeleteCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            return this.connectionManager.IsConnected && this.tCSManager.SelectedMacro != null && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            TCSMacro macro = this.tCSManager.SelectedMacro;
            if (macro == null)
                return;

            // Declining the prompt returns before MacroDelete is called, so nothing is deleted.
            if (!this.calvoBexPromptService.ConfirmDeleteTCSMacro(macro.Name)) return;

            this.tCSManager.MacroDelete();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Used only for the delete confirmation, which shows the macro's name.
        /// </summary>
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroDeleteCommand(IGDSPromptService calvoBexPromptService, ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.calvoBexPromptService = calvoBexPromptService;

            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
