/*
 * Sets the visualizer's interaction mode to InteractionMode.None through
 * InteractionModeCommandBase, which also drives the toggle state; this class only supplies the
 * icon, the translated labels and the gesture.
 */
using System.Windows.Input;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
	public class DefaultModeCommand : InteractionModeCommandBase
	{
		public DefaultModeCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
			: base(logService, languageService, visualizerService, InteractionMode.None)
		{
			ImageName = "iconshock/visualizer_pointer.png";
			Description = Translate("CALVOBEX_VisualizerControl_DefaultMode");
			ShortName = Translate("CALVOBEX_VisualizerControl_DefaultMode_ShortName");
			// D1 with Shift gives Shift+1, the same Shift-plus-digit scheme
			// PointSelectionModeCommand uses.
			GestureKey = Key.D1;
			GestureModifier = ModifierKeys.Shift;
		}
	}
}
