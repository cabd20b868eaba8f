/*
 * Opens the auto-start configuration dialog through the prompt service. The command is enabled
 * only while connected and while the working source reports nothing running; the controllerHelper
 * field is not set by the constructor.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    class EditAutoStartConfigurationCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ControllerHelper controllerHelper;
        private readonly ConnectionManager connectionManager;
        private readonly IWorkingSource workingSource;

        public EditAutoStartConfigurationCommand(IGDSPromptService calvoBexPromptService, ConnectionManager connectionManager, IWorkingSource workingSource)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            // This condition is evaluated only in CanExecute, so the working source and the
            // connection state decide whether the button is available.
            return !workingSource.IsRunning && connectionManager.IsConnected;
        }

        protected override void OnExecute()
        {
            // OnExecute does not repeat these checks; it shows the dialog directly.
            calvoBexPromptService.ShowAutoStartConfigurationUI();
        }
    }
}
