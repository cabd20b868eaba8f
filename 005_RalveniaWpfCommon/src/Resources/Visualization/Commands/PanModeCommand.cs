/*
 * A command that switches the visualizer to pan interaction mode, bound to Shift+2.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using System.Windows.Input;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

    public class PanModeCommand : InteractionModeCommandBase
    {
        public PanModeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext, false, InteractionMode.Pan)
        {
            ImageName = "iconshock/visualizer_pan.png";
            Description = Translate("CALVOBEX_VisualizerControl_PanMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_PanMode_ShortName");
            // D2 is the main-keyboard 2 key. The mode commands use Shift with 2, 3, 4 and 5.
            GestureKey = Key.D2;
            GestureModifier = ModifierKeys.Shift;
        }
    }
}
