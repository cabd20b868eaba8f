/*
 * Base for toggle commands that each stand for one InteractionMode: the toggle shows whether the
 * visualizer is currently in that mode, and executing switches the visualizer into it.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public abstract class InteractionModeCommandBase : VisualizerToggleCommandBase
	{
		private readonly InteractionMode interactionMode;
		public InteractionModeCommandBase(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService, InteractionMode interactionMode)
			: base(logService, languageService, visualizerService)
		{
			this.interactionMode = interactionMode;
			Category = Translate("CALVOBEX_VisualizerControl_Category_Camera");
		}

		protected override void OnCheckAvailability()
		{
			// Derived from the service, so switching to another mode clears this toggle on the
			// next check.
			ToggleState = VisualizerService.InteractionMode == interactionMode;
		}
		protected override void OnExecute()
		{
			// Executing while already in this mode does nothing, so clicking again cannot switch
			// the toggle off.
			if (VisualizerService.InteractionMode != interactionMode)
			{
				VisualizerService.InteractionMode = interactionMode;
				ToggleState = true;
			}
		}
	}
}
