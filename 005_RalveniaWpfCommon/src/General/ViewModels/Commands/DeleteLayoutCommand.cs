/*
 * Deletes a saved layout after two prompts: the user first picks a layout by name, then confirms
 * the deletion. Only when both prompts return true is the name passed to the layout manager, and a
 * false result from either one ends the command with nothing changed.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class DeleteLayoutCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly ILayoutManager layoutManager;

        public DeleteLayoutCommand(IGeneralPromptService generalPromptService, ILayoutManager layoutManager)
        {
            this.generalPromptService = generalPromptService;
            this.layoutManager = layoutManager;
        }

        protected override void OnExecute()
        {
            bool action = generalPromptService.ShowDeleteLayoutSelectionUI(out string layoutName);
            if (action == false)
            {
                return;
            }

            action = generalPromptService.ConfirmDeleteLayout(layoutName);
            if (action == false)
            {
                return;
            }

            layoutManager.DeleteLayout(layoutName);
        }
    }
}
