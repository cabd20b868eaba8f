/*
 * Copies the address that the vision engine client is connected to into the connection manager's
 * vision server address, once the user confirms. The command is enabled only when no work is
 * running, both the vision client and the controller connection are up, and the two addresses
 * differ.
 */
using Ralvenia.Common.Communication.Managers.Connection;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class AssignVisionServerAddressCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly ConnectionManager connectionManager;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly IWorkingSource workingSource;

        public AssignVisionServerAddressCommand(ILanguageService languageService, ConnectionManager connectionManager, IGDSPromptService calvoBexPromptService, IVisionEngineClientService visionEngineClientService, IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.connectionManager = connectionManager;
            this.visionEngineClientService = visionEngineClientService;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            // Equal addresses disable the command, because there is nothing to update.
            return !workingSource.IsRunning && this.visionEngineClientService.IsConnected && connectionManager.IsConnected && connectionManager.VisionAddress != visionEngineClientService.ConnectedAddress;
        }

        protected override void OnExecute()
        {
            string visionServerAddress = this.visionEngineClientService.ConnectedAddress;
            // The prompt receives the connection manager's current address first and the vision
            // client's address second. Declining leaves the stored address unchanged.
            if (!this.calvoBexPromptService.ConfirmUpdateVisionServerAddress(this.connectionManager.VisionAddress, visionServerAddress))
            {
                return;
            }

            this.connectionManager.UpdateVisionServerAddress(visionServerAddress);
        }
    }
}
