/*
 * Context-menu command that deletes the selected scene objects from the data behind them in the
 * currently selected virtual display. Resource links are removed from the display itself, while
 * frame and location links are removed from the display's project data; other object types and
 * objects with no link are skipped.
 */
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public class RemoveSelectedCommand : VisualizerCommandBase
	{
		private readonly VirtualDisplayManager virtualDisplayManager;
		public RemoveSelectedCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService, VirtualDisplayManager virtualDisplayManager)
			: base(logService, languageService, visualizerService)
		{
			this.virtualDisplayManager = virtualDisplayManager;
			ImageName = "iconshock/visualizer_remove_selected.png";
			Description = Translate("CALVOBEX_VisualizerControl_RemoveSelected");
			ShortName = Translate("CALVOBEX_VisualizerControl_RemoveSelected_ShortName");
			Category = Translate("CALVOBEX_VisualizerControl_Category_Scene");
			Scope = VisualizerCommandScope.ContextMenu;
		}

		protected override void OnCheckAvailability()
		{
			// Enabled by any selection, even one holding only types that OnExecute skips.
			IsAvailable = VisualizerService.Scene.SelectedVisualObjects.Length > 0;
		}

		protected override void OnExecute()
		{
			VirtualDisplay virtualDisplay = virtualDisplayManager.SelectedDisplay;
			// With no selected display nothing is removed, even if the command was shown as
			// available.
			if (virtualDisplay == null) return;
			// The array is read once when the loop starts, so removals that change the scene's
			// selection cannot disturb the iteration.
			foreach (var visualObject in VisualizerService.Scene.SelectedVisualObjects)
			{
				switch (visualObject)
				{
					case ResourceLinkVisualObject resourceLinkVisualObject when resourceLinkVisualObject.ResourceLink != null:
						virtualDisplay.Remove(resourceLinkVisualObject.ResourceLink, reloadData: false);
						break;
					case RobotFrameVisualObject robotFrameVisualObject when robotFrameVisualObject.FrameLink != null:
						virtualDisplay.ProjectData.Remove(robotFrameVisualObject.FrameLink);
						break;
					case RobotLocationVisualObject robotLocationVisualObject when robotLocationVisualObject.LocationLink != null:
						virtualDisplay.ProjectData.Remove(robotLocationVisualObject.LocationLink);
						break;
				}
			}
		}
	}
}
