/*
 * Three visualizer interaction-mode commands. Each passes its InteractionMode to
 * InteractionModeCommandBase and sets an icon, translated texts and a Shift plus digit key
 * gesture: Pan uses Shift+2, Rotate Shift+3 and Zoom Shift+4.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System.Windows.Input;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class ZoomModeCommand : InteractionModeCommandBase
    {
        public ZoomModeCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
            : base(logService, languageService, visualizerService, InteractionMode.Zoom)
        {
            ImageName = "iconshock/visualizer_zoom.png";
            Description = Translate("CALVOBEX_VisualizerControl_ZoomMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_ZoomMode_ShortName");
            // Key.D4 is the top-row digit key, so numeric keypad 4 does not trigger this gesture.
            GestureKey = Key.D4;
            GestureModifier = ModifierKeys.Shift;
        }
    }

    /// <summary>
    /// Rotate mode, built the same way as the other mode commands, with Shift+3 as its gesture.
    /// </summary>
    public class RotateModeCommand : InteractionModeCommandBase
    {
        public RotateModeCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
            : base(logService, languageService, visualizerService, InteractionMode.Rotate)
        {
            ImageName = "iconshock/visualizer_rotate.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotateMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotateMode_ShortName");
            GestureKey = Key.D3;
            GestureModifier = ModifierKeys.Shift;
        }
    }

    /// <summary>
    /// Pan mode on Shift+2. Across these three commands, digits 2 to 4 go in order to pan, rotate
    /// and zoom.
    /// </summary>
    public class PanModeCommand : InteractionModeCommandBase
    {
        public PanModeCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
            : base(logService, languageService, visualizerService, InteractionMode.Pan)
        {
            ImageName = "iconshock/visualizer_pan.png";
            Description = Translate("CALVOBEX_VisualizerControl_PanMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_PanMode_ShortName");
            GestureKey = Key.D2;
            GestureModifier = ModifierKeys.Shift;
        }
    }
}
