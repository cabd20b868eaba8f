/*
 * Loads a saved layout chosen by name in the load prompt. The name is passed to the layout manager
 * only when the prompt returns true; otherwise the command ends with nothing loaded, and unlike
 * deletion there is no confirmation step.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class LoadLayoutCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly ILayoutManager layoutManager;

        public LoadLayoutCommand(IGeneralPromptService generalPromptService, ILayoutManager layoutManager)
        {
            this.generalPromptService = generalPromptService;
            this.layoutManager = layoutManager;
        }

        protected override void OnExecute()
        {
            bool action = generalPromptService.ShowLoadLayoutSelectionUI(out string layoutName);
            if (action == false)
            {
                return;
            }

            layoutManager.LoadLayout(layoutName);
        }
    }
}
