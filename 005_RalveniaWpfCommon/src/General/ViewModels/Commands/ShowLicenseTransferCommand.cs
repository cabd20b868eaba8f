/*
 * Uninstalls the application license after user confirmation, then displays the resulting
 * uninstall key. The command is enabled while the license is either installed or already
 * uninstalled.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Licensing;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class ShowLicenseTransferCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly IApplicationLicenseService applicationLicenseService;

        public ShowLicenseTransferCommand(IGeneralPromptService generalPromptService, IApplicationLicenseService applicationLicenseService)
        {
            this.generalPromptService = generalPromptService;
            this.applicationLicenseService = applicationLicenseService;
        }

        protected override bool OnCanExecute()
        {
            return applicationLicenseService.IsLicensed || applicationLicenseService.IsUnInstalled;
        }

        protected override void OnExecute()
        {
            // If the license is already uninstalled, the confirmation and uninstall are skipped
            // and the stored key is shown again; otherwise a declined prompt or an uninstall that
            // returns false stops before any key is displayed.
            if (applicationLicenseService.IsUnInstalled == false)
            {
                bool action = generalPromptService.ConfirmCALVOBEXLicenseTransfer();
                if (action == false)
                {
                    return;
                }

                action = applicationLicenseService.UnInstall();
                if (action == false)
                {
                    return;
                }
            }

            generalPromptService.ShowUnInstallKeyDisplay(applicationLicenseService.UnInstallKey);
        }
    }
}
