/*
 * Copies the text of the selected TCS macro's commands to the Windows clipboard, one command per
 * line. The command is enabled only while connected, with a macro selected and no work running.
 * Execution reads the selection again and returns without doing anything if no macro is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Managers.TCS;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TCSMacroCopyClipboardCommand

    /// <summary>
    /// Command to copy a macro to the clipboard.
    /// </summary>
    internal class TCSMacroCopyClipboardCommand : Ralvenia.Common.Core.Util.CommandBase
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

            // Each command contributes its Text property, in the order the macro holds them.
            List<string> strList = macro.Commands.Select(s => s.Text).ToList();

            // For example, two commands with texts A and B give "A", a newline, then "B". A macro
            // with no commands gives an empty string.
            string clipboardText = string.Join(Environment.NewLine, strList);

            // An empty result leaves the clipboard's existing contents unchanged.
            if (!string.IsNullOrEmpty(clipboardText))
            {
                Clipboard.SetText(clipboardText);
            }
        }

        #endregion

        #region Private Fields

        private readonly ConnectionManager connectionManager;

        private readonly TCSManager tCSManager;

        private readonly IWorkingSource workingSource;

        #endregion

        #region Constructors

        public TCSMacroCopyClipboardCommand(ConnectionManager connectionManager, TCSManager tCSManager, IWorkingSource workingSource)
        {
            this.connectionManager = connectionManager;

            this.tCSManager = tCSManager;

            this.workingSource = workingSource;
        }

        #endregion
    }

    #endregion
}
