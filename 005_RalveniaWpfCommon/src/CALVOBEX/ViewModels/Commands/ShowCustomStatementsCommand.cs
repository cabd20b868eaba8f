/*
 * Opens the custom statements view through the prompt service; the command takes no parameter and
 * has no enablement checks of its own.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class ShowCustomStatementsCommand : CommandBase
	{
		private readonly IGDSPromptService calvobexPromptService;

		public ShowCustomStatementsCommand(IGDSPromptService calvobexPromptService)
		{
			this.calvobexPromptService = calvobexPromptService;
		}

		protected override void OnExecute()
		{
			this.calvobexPromptService.ShowCustomStatementsUI();
		}
	}
}
