/*
 * Lets the user pick a saved layout and, unless the picker is cancelled, has the layout manager
 * load it by the returned name.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Layout;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	public class LoadLayoutCommand : CommandBase
	{
		private readonly IGDSPromptService calvoBexPromptService;
		private readonly ILayoutManager layoutManager;

		public LoadLayoutCommand(IGDSPromptService calvoBexPromptService, ILayoutManager layoutManager)
		{
			this.calvoBexPromptService = calvoBexPromptService;
			this.layoutManager = layoutManager;
		}

		/// <summary>
		/// The name filled in by ShowLoadLayoutSelectionUI is passed unchanged to LoadLayout.
		/// </summary>
		protected override void OnExecute()
		{
			// --------------------------------------------------------
			// Local Variables
			// --------------------------------------------------------
			string layout;

			// --------------------------------------------------------
			// Select Layout To Load
			// --------------------------------------------------------
			if (!this.calvoBexPromptService.ShowLoadLayoutSelectionUI(out layout))
			{
				// When the picker returns false, layout is not used and nothing is loaded.
				return;
			}

			// --------------------------------------------------------
			// Handle Layout Loading
			// --------------------------------------------------------
			this.layoutManager.LoadLayout(layout);

			return;
		}
	}
}
