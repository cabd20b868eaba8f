/*
 * Lets the user remove a saved layout in two prompted steps: first picking a layout, then
 * confirming it. Only after both steps does it ask the layout manager to delete that layout.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	public class DeleteLayoutCommand : CommandBase
	{
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly ILayoutManager layoutManager;

		public DeleteLayoutCommand(IGDSPromptService calvoBexPromptService, ILayoutManager layoutManager)
		{
			this.calvoBexPromptService = calvoBexPromptService;
			this.layoutManager = layoutManager;
		}

		/// <summary>
		/// Either prompt returning false ends the command with nothing deleted; this covers a
		/// cancelled pick and a declined confirmation. The name filled in by the selection prompt
		/// is the same one that is confirmed and then passed to DeleteLayout.
		/// </summary>
		protected override void OnExecute()
		{
			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			string target;

			// --------------------------------------------------------
			// Select Layout To Delete
			// --------------------------------------------------------
			if (!this.calvoBexPromptService.ShowDeleteLayoutSelectionUI(out target))
			{
				return;
			}

			// --------------------------------------------------------
			// Handle Delete Confirmation
			// --------------------------------------------------------
			if (!this.calvoBexPromptService.ConfirmDeleteLayout(target))
			{
				return;
			}

			// --------------------------------------------------------
			// Perform Delete
			// --------------------------------------------------------
			this.layoutManager.DeleteLayout(target);

			return;
		}
	}
}
