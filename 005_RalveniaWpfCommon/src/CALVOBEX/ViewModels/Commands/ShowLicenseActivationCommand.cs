/*
 * Shows the license display in most cases. When licenseCheckFunction reports no valid license and
 * the process is not running as administrator, it shows a license security error instead.
 */
using System;
using System.Security;
using System.Security.Policy;
using System.Security.Principal;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class ShowLicenseActivationCommand : CommandBase
	{
		private readonly IGDSPromptService calvobexPromptService;
		private Func<bool> licenseCheckFunction;

		public ShowLicenseActivationCommand(IGDSPromptService calvobexPromptService, Func<bool> licenseCheckFunction)
		{
			this.calvobexPromptService = calvobexPromptService;
			this.licenseCheckFunction = licenseCheckFunction;
		}

		protected override void OnExecute()
		{
			if (this.licenseCheckFunction() == false)
			{
				if(this.IsRunningAsAdministrator() == false)
				{
					this.calvobexPromptService.NotifyCALVOBEXLicenseSecurityError();
					return;
				}
			}

			this.calvobexPromptService.ShowLicenseDisplay();
		}

		private bool IsRunningAsAdministrator()
		{
			// The current Windows identity is disposed after the role check. Under User Account
			// Control, an administrator account in a non-elevated process is not reported as being
			// in the Administrator role.
			using (var identify = WindowsIdentity.GetCurrent())
			{
				var principal = new WindowsPrincipal(identify);

				return principal.IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
	}
}
