/*
 * Copies the user console's current output text to the WPF clipboard, taking whatever
 * UserConsoleManager.Output holds at the moment of execution.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    using Ralvenia.Common.Communication.Managers.UserConsole;
    using Ralvenia.Common.Core.Util;
    using System.Windows;

    internal class CopyUserConsoleCommand : CommandBase
    {
        private readonly UserConsoleManager userConsoleManager;

        public CopyUserConsoleCommand(UserConsoleManager userConsoleManager)
        {
            this.userConsoleManager = userConsoleManager;
        }

        #region CommandBase

        protected override void OnExecute()
        {
            var outputMessage = this.userConsoleManager.Output;
            // Null or empty output returns early, so the clipboard keeps its previous content and
            // is not overwritten with nothing.
            if (string.IsNullOrEmpty(outputMessage))
            {
                return;
            }

            Clipboard.SetText(outputMessage);
        }

        #endregion
    }
}
