/*
 * Wraps a docking ToolWindow so that running this command activates that window through the tool
 * window's own ActivateCommand, passing no parameter.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.CALVOBEX.UI.ViewModels
{
    internal class ActivateToolWindowCommand : CommandBase
    {
        private readonly ToolWindow toolWindow;

        public ActivateToolWindowCommand(ToolWindow toolWindow)
        {
            this.toolWindow = toolWindow;
        }

        protected override void OnExecute()
        {
            toolWindow.ActivateCommand.Execute(null);
        }
    }
}
