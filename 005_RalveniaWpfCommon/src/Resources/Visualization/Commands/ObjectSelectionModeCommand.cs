/*
 * A command that switches the visualizer to object-selection interaction mode, bound to Shift+5.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using System.Windows.Input;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

    public class ObjectSelectionModeCommand : InteractionModeCommandBase
    {
        public ObjectSelectionModeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext, true, InteractionMode.ObjectSelection)
        {
            ImageName = "iconshock/visualizer_object_select.png";
            Description = Translate("CALVOBEX_VisualizerControl_ObjectSelectionMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_ObjectSelectionMode_ShortName");
            // D5 is the main-keyboard 5 key, not the numeric keypad key.
            GestureKey = Key.D5;
            GestureModifier = ModifierKeys.Shift;
        }
    }
}
