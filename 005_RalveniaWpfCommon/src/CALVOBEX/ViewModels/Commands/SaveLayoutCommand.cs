/*
 * Saves the layout data produced by layoutFactory under a name the user enters. The data is
 * captured before any prompt, so a null capture ends the command without asking for a name. A
 * cancelled name prompt discards the captured data; SaveLayout is called only when both steps
 * succeed.
 */
using System;

using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	public class SaveLayoutCommand : CommandBase
	{
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly ILayoutManager layoutManager;
		private readonly Func<LayoutData> layoutFactory;

		public SaveLayoutCommand(IGDSPromptService calvoBexPromptService, ILayoutManager layoutManager, Func<LayoutData> layoutFactory)
		{
			this.calvoBexPromptService = calvoBexPromptService;
			this.layoutManager = layoutManager;
			this.layoutFactory = layoutFactory;
		}

		protected override void OnExecute()
		{
			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			LayoutData layoutData;
			// Set by the save prompt and used only when that prompt returns true.
			string layoutName;

			// --------------------------------------------------------
			// Get Layout Data
			// --------------------------------------------------------
			layoutData = this.layoutFactory();

			if(layoutData is null)
			{
				return;
			}

			// --------------------------------------------------------
			// Show Layout Name UI
			// --------------------------------------------------------
			if (!this.calvoBexPromptService.ShowSaveLayoutSelectionUI(out layoutName))
			{
				return;
			}

			// --------------------------------------------------------
			// Save Layout
			// --------------------------------------------------------
			this.layoutManager.SaveLayout(layoutName, layoutData);

			return;
		}
	}
}
