/*
 * Lets the user edit the selected TCS macro in an editor dialog and writes the result back through
 * TCSManager. It is enabled under the same conditions as the other selected-macro commands:
 * connected, a macro selected and no running work.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroEditCommand

    /// <summary>
    /// Command to edit a macro file.
    /// </summary>
    internal class TCSMacroEditCommand : Ralvenia.Common.Core.Util.CommandBase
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

            // The editor returns the new name and the command text through out parameters. A false
            // result leaves the macro and the manager untouched.
            if (!calvoBexPromptService.ShowTCSMacroEditor(macro, out string name, out string commands)) return;

            // The name is set directly on the macro object before MacroUpdate runs, so the update
            // receives the renamed object. The commands travel separately as a single string.
            macro.Name = name;
            this.tCSManager.MacroUpdate(macro, commands);
        }

        #endregion

        #region Private Fields

        private readonly IGDSPromptService calvoBexPromptService;

        private readonly ConnectionManager connectionManager;

        /// <summary>
        /// Supplies the selected macro and applies the update. The same instance is also read in
        /// CanExecute.
        /// </summary>
        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroEditCommand(IGDSPromptService calvoBexPromptService, ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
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
