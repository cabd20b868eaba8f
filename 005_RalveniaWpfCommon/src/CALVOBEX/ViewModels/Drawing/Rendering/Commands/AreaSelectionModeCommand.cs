/*
 * Command that puts the visualizer into area selection interaction mode. It passes
 * InteractionMode.AreaSelection to the shared base and sets its icon, its translated texts and its
 * keyboard gesture.
 */
using System.Windows.Input;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands 
{
    /// <summary>
    /// Switch the visualizer to area selection mode
    /// </summary>
    public class AreaSelectionModeCommand : InteractionModeCommandBase 
    {
        #region Constructor
        public AreaSelectionModeCommand(ILogService logService, ILanguageService languageService, 
                                      IVisualizerService visualizerService) 
            : base(logService, languageService, visualizerService, InteractionMode.AreaSelection)
        {
            ImageName = "iconshock/visualizer_area_select.png";
            Description = Translate("CALVOBEX_VisualizerControl_AreaSelectionMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_AreaSelectionMode_ShortName");
            // Key.D6 is the 6 key on the main keyboard row, so with the Shift modifier the gesture
            // is Shift+6 and not the numeric keypad key.
            GestureKey = Key.D6;
            GestureModifier = ModifierKeys.Shift;
        }
        #endregion
    }
}
