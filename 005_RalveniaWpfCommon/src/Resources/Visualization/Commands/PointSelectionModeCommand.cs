/*
 * Adds point selection to the interaction modes handled by InteractionModeCommandBase. The base
 * class gives it the camera-mode category, its availability check and its toggle state, so this
 * class only supplies its mode, icon, text and key gesture.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Sets the scene interaction mode to point selection
    public class PointSelectionModeCommand : InteractionModeCommandBase
    {
        /// <summary>
        /// Passes true for requireActiveDisplay, so the base class reports the command unavailable
        /// and untoggled whenever VisualizerContext.ActiveDisplay is null.
        /// </summary>
        public PointSelectionModeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext, true, InteractionMode.PointSelection)
        {
            ImageName = "iconshock/visualizer_point_select.png";
            Description = Translate("CALVOBEX_VisualizerControl_PointSelectionMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_PointSelectionMode_ShortName");

            // Shift plus the 8 key on the main row.
            GestureKey = System.Windows.Input.Key.D8;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }
    }
}
