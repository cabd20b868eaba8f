/*
 * Context-menu toggle that shows or hides the scene floor, keeping ToggleState and Scene.ShowFloor
 * equal after each execution.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public class ShowFloorCommand : VisualizerToggleCommandBase
	{
		public ShowFloorCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
			: base(logService, languageService, visualizerService)
		{
			ImageName = "iconshock/visualizer_floor.png";
			Description = Translate("CALVOBEX_VisualizerControl_ShowFloor");
			ShortName = Translate("CALVOBEX_VisualizerControl_ShowFloor_ShortName");
			Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
            Scope = VisualizerCommandScope.ContextMenu;
			// Read once at construction, starting on when there is no scene yet; this class does
			// not override OnCheckAvailability, so it never re-reads ShowFloor afterwards.
			ToggleState = VisualizerService.Scene?.ShowFloor ?? true;
		}
		protected override void OnExecute()
		{
			ToggleState = !ToggleState;
			VisualizerService.Scene.ShowFloor = ToggleState;
		}
	}
}
