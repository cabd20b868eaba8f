/*
 * Saves the selected TCS macro to a local file chosen by the user. CanExecute requires a
 * connection, a selected macro and no running work. Execution reads the selection again, shows a
 * save dialog, and passes the macro and the chosen path to MacroExport.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroExportCommand

    /// <summary>
    /// Command to export a macro file to a local file.
    /// </summary>
    internal class TCSMacroExportCommand : Ralvenia.Common.Core.Util.CommandBase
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

            // The dialog gets a single .tcs filter, and .tcs is also its default extension. A
            // false return ends execution without exporting, and the out filename is then ignored.
            if (!this.calvoBexPromptService.SelectOutputFile(
                    "CALVOBEX_TCSMacroExportCommand_Title",
                    new[] { "CALVOBEX_TCSMacroCommand_MacroFile" },
                    new[] { ".tcs" },
                    ".tcs",
                    string.Empty,
                    out string filename))
                return;

            // The export uses the macro object read at the start of OnExecute, not a second read
            // of SelectedMacro after the dialog closes.
            this.tCSManager.MacroExport(macro, filename);
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Provides the save-file dialog. The command uses it for nothing else.
        /// </summary>
        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroExportCommand(IGDSPromptService calvoBexPromptService, ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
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
