/*
 * Saves the current layout under a name picked in the save prompt. The layout data is built by a
 * supplied factory before any prompt appears, and a null result ends the command silently. If the
 * chosen name matches an existing layout, the user must confirm the overwrite.
 */
using System;
using System.Linq;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class SaveLayoutCommand : CommandBase
    {
        private readonly IGeneralPromptService generalPromptService;
        private readonly ILayoutManager layoutManager;
        private readonly Func<LayoutData> layoutFactory;

        public SaveLayoutCommand(IGeneralPromptService generalPromptService, ILayoutManager layoutManager, Func<LayoutData> layoutFactory)
        {
            this.generalPromptService = generalPromptService;
            this.layoutManager = layoutManager;
            this.layoutFactory = layoutFactory;
        }

        protected override void OnExecute()
        {
            LayoutData layoutData = layoutFactory();
            if (layoutData == null)
            {
                return;
            }

            bool action = generalPromptService.ShowSaveLayoutSelectionUI(out string layoutName);
            if (action == false)
            {
                return;
            }

            // Names are compared ignoring case, so saving as "main" when "Main" exists asks for
            // overwrite confirmation.
            bool doesLayoutExist = layoutManager.AvailableLayouts.Any(l => string.Compare(l, layoutName, true) == 0);
            // The && short-circuits, so the overwrite prompt appears only for names that already
            // exist.
            if ((doesLayoutExist) && (generalPromptService.ConfirmOverwriteLayout(layoutName) == false))
            {
                return;
            }

            layoutManager.SaveLayout(layoutName, layoutData);
        }
    }
}
