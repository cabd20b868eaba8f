/*
 * Imports a macro file into the TCS by letting the user pick a .tcs file and passing its path to
 * MacroImport. Unlike the other macro commands, it does not need a selected macro: being connected
 * with no work running is enough.
 */
using System.Linq;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroImportCommand

    /// <summary>
    /// Command to import a macro file into the TCS.
    /// </summary>
    internal class TCSMacroImportCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            return this.connectionManager.IsConnected && !this.workingSource.IsRunning;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The file dialog is limited to the .tcs filter and default extension. A false return
            // ends execution before anything is imported.
            if (!this.calvoBexPromptService.SelectFile("CALVOBEX_TCSMacroImportCommand_Title", new[] { "CALVOBEX_TCSMacroCommand_MacroFile" }, new[] { ".tcs" }, ".tcs", false, out string[] files))
                return;

            // Only the first returned path is imported. First throws if the dialog reports success
            // with an empty array.
            string filename = files.First();

            this.tCSManager.MacroImport(filename);
        }

        #endregion

        #region Private Fields

        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;

        /// <summary>
        /// Receives the import. No macro selection is read from it by this command.
        /// </summary>
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroImportCommand(IGDSPromptService calvoBexPromptService, ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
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
