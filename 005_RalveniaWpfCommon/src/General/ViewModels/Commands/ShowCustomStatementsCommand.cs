/*
 * Opens the custom statements UI through the general prompt service each time the command runs. It
 * defines no enabling condition of its own.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class ShowCustomStatementsCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;

        public ShowCustomStatementsCommand(IGeneralPromptService generalPromptService)
        {
            this.generalPromptService = generalPromptService;
        }

        protected override void OnExecute()
        {
            generalPromptService.ShowCustomStatementsUI();
        }
    }
}
