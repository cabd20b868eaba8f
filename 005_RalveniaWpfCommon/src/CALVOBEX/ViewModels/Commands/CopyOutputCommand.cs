/*
 * Copies the output manager's current text to the Windows clipboard when run. Null or empty text
 * is skipped, leaving the clipboard as it was.
 */
using System.Windows;
using Ralvenia.Common.Communication.Managers.Output;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class CopyOutputCommand : CommandBase
    {
        private readonly OutputManager outputManager;

        public CopyOutputCommand(OutputManager outputManager)
        {
            this.outputManager = outputManager;
        }

        protected override void OnExecute()
        {
            string output = outputManager.Output;
            if (!string.IsNullOrEmpty(output))
            {
                Clipboard.SetText(output);
            }
        }
    }
}
