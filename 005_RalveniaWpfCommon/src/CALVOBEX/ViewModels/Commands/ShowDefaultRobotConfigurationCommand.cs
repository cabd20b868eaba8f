/*
 * Opens the default robot configuration view through the prompt service, with no parameter and no
 * enablement checks of its own.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class ShowDefaultRobotConfigurationCommand : CommandBase
	{
		private readonly IGDSPromptService calvobexPromptService;

		public ShowDefaultRobotConfigurationCommand(IGDSPromptService calvobexPromptService)
		{
			this.calvobexPromptService = calvobexPromptService;
		}

		protected override void OnExecute()
		{
			this.calvobexPromptService.ShowDefaultRobotConfigurationUI();
		}
	}
}
