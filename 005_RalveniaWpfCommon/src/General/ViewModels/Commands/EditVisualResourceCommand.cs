/*
 * Opens the edit prompt for the currently selected visual resource, which is fetched through a
 * supplied delegate. The command is enabled only while that delegate returns a resource, and
 * execution checks for null again and does nothing if the selection has gone.
 */
using Ralvenia.Common.Communication.Managers.VisualResources;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    public class EditVisualResourceCommand : CommandBase
    {
		private readonly IGeneralPromptService generalPromptService;
	    private readonly VisualResourceManager visualResourceManager;
        private readonly Func<VisualResource> selectedResourceHelper;

		public EditVisualResourceCommand(IGeneralPromptService generalPromptService, VisualResourceManager visualResourceManager, Func<VisualResource> selectedResourceHelper)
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
            VisualResource visualResource = selectedResourceHelper();
            if (visualResource == null)
            {
                return;
            }

            // Nothing comes back from the edit prompt, so this command takes no further action
            // after it.
            generalPromptService.ShowEditVisualResourceUI(visualResource);
        }
    }
}
