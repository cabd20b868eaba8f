/*
 * Sets the visualizer to InteractionMode.PointSelection through InteractionModeCommandBase, which
 * drives the toggle; this class supplies only the icon, the translated labels and the gesture.
 */
using System.Windows.Input;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public class PointSelectionModeCommand : InteractionModeCommandBase
	{
		public PointSelectionModeCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
			: base(logService, languageService, visualizerService, InteractionMode.PointSelection)
		{
            ImageName = "iconshock/visualizer_point_select.png";
            Description = Translate("CALVOBEX_VisualizerControl_PointSelectionMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_PointSelectionMode_ShortName");
			// Shift+5, following the same Shift-plus-digit scheme as DefaultModeCommand's Shift+1.
			GestureKey = Key.D5;
			GestureModifier = ModifierKeys.Shift;
		}
	}
}
