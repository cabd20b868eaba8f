/*
 * Clears the user console through its manager each time the command runs, with no can-execute rule
 * of its own.
 */
using Ralvenia.Common.Communication.Managers.UserConsole;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ClearUserConsoleCommand : CommandBase
    {
        private readonly UserConsoleManager userConsoleManager;

        public ClearUserConsoleCommand(UserConsoleManager userConsoleManager)
        {
            this.userConsoleManager = userConsoleManager;
        }

        protected override void OnExecute()
        {
            this.userConsoleManager.Clear();
        }
    }
}
