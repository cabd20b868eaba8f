/*
 * A command that switches the visualizer to rotate interaction mode, bound to Shift+3.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using System.Windows.Input;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

    public class RotateModeCommand : InteractionModeCommandBase
    {
        public RotateModeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext, false, InteractionMode.Rotate)
        {
            ImageName = "iconshock/visualizer_rotate.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotateMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotateMode_ShortName");
            // D3 is the main-keyboard 3 key, paired with Shift like the other mode commands.
            GestureKey = Key.D3;
            GestureModifier = ModifierKeys.Shift;
        }
    }
}
