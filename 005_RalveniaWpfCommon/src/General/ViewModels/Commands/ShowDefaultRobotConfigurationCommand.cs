/*
 * Opens the default robot configuration UI through the general prompt service each time the
 * command runs, with no enabling condition of its own.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class ShowDefaultRobotConfigurationCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;

        public ShowDefaultRobotConfigurationCommand(IGeneralPromptService generalPromptService)
        {
            this.generalPromptService = generalPromptService;
        }

        protected override void OnExecute()
        {
            generalPromptService.ShowDefaultRobotConfigurationUI();
        }
    }
}
