/*
 * Opens the safety zone editor for the connection manager's first robot descriptor. The command is
 * enabled only when no work is running, the connection is live and the connection manager reports
 * safety zone support.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class EditSafetyZonesCommand : CommandBase
    {
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ControllerHelper controllerHelper;
        private readonly ConnectionManager connectionManager;
        private readonly IWorkingSource workingSource;

        public EditSafetyZonesCommand(
            IGDSPromptService calvoBexPromptService,
            ConnectionManager connectionManager, 
            IWorkingSource workingSource)
        {
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.workingSource = workingSource;
        }
        protected override bool OnCanExecute()
        {
            return !workingSource.IsRunning && this.connectionManager.IsConnected && this.connectionManager.SafetyZoneSupport;
        }

        protected override void OnExecute()
        {
            // First() throws if the connection manager holds no robot descriptors.
            RobotDescriptor robotDescriptor = this.connectionManager.RobotDescriptors.First();
            this.calvoBexPromptService.ShowSafetyZoneUI(robotDescriptor);
        }
    }
}
