/*
 * Shows the license display after first running the supplied license check. When that check
 * returns false and the process lacks administrator rights, a license security error is reported
 * instead.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Security.Principal;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class ShowLicenseActivationCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private Func<bool> licenseCheckFunction;

        public ShowLicenseActivationCommand(IGeneralPromptService generalPromptService, Func<bool> licenseCheckFunction)
        {
            this.generalPromptService = generalPromptService;
            this.licenseCheckFunction = licenseCheckFunction;
        }

        protected override void OnExecute()
        {
            // The license check runs first, and the administrator test runs only when the check
            // returns false.
            if (!licenseCheckFunction.Invoke() && !IsRunningAsAdministrator())
            {
                generalPromptService.NotifyCALVOBEXLicenseSecurityError();
                return;
            }
            generalPromptService.ShowLicenseDisplay();
        }

        /// <summary>
        /// Tests the current Windows identity for the built-in Administrators role. The identity is
        /// disposed once the test is done.
        /// </summary>
        private bool IsRunningAsAdministrator()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
