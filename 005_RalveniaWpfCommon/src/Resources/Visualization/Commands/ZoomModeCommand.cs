/*
 * A command that switches the visualizer to zoom interaction mode, bound to Shift+4.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using System.Windows.Input;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

    public class ZoomModeCommand : InteractionModeCommandBase
    {
        public ZoomModeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext, false, InteractionMode.Zoom)
        {
            ImageName = "iconshock/visualizer_zoom.png";
            Description = Translate("CALVOBEX_VisualizerControl_ZoomMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_ZoomMode_ShortName");
            // D4 is the main-keyboard 4 key, paired with Shift like the other mode commands.
            GestureKey = Key.D4;
            GestureModifier = ModifierKeys.Shift;
        }
    }
}
