/*
 * Removes the currently selected visual resource from the resource manager once the user confirms
 * by its friendly name. The selection is read through a supplied delegate each time it is needed,
 * so both enablement and execution follow whatever is selected at that moment.
 */
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class DeleteVisualResourceCommand : CommandBase
    {
		private readonly IGeneralPromptService generalPromptService;
        private readonly VisualResourceManager visualResourceManager;
        private readonly Func<VisualResource> selectedResourceHelper;

        public DeleteVisualResourceCommand(IGeneralPromptService generalPromptService, VisualResourceManager visualResourceManager, Func<VisualResource> selectedResourceHelper)
        {
			this.generalPromptService = generalPromptService;
			this.visualResourceManager = visualResourceManager;
            this.selectedResourceHelper = selectedResourceHelper;
        }

        protected override bool OnCanExecute()
        {
            VisualResource visualResource = selectedResourceHelper();
            return visualResource != null;
        }

        protected override void OnExecute()
	    {
            // The selection is read again rather than trusted from the last enablement check,
            // because it may have changed or become null since then.
            VisualResource visualResource = selectedResourceHelper();
            if (visualResource == null)
            {
                return;
            }

            bool action = generalPromptService.ConfirmDeleteVirtualResource(visualResource.FriendlyName);
            if (action == false)
            {
                return;
            }

            visualResourceManager.Remove(visualResource);
        }
    }
}
