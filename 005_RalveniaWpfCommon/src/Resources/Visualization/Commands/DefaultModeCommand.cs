/*
 * Returns the scene to InteractionMode.None through InteractionModeCommandBase. On execution the
 * base class changes the mode only when it differs and then sets the toggle on; executing again
 * while already in None changes nothing.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Sets the scene back to the default interaction mode
    public class DefaultModeCommand : InteractionModeCommandBase
    {
        /// <summary>
        /// Passes false for requireActiveDisplay, unlike the selection mode commands, so it stays
        /// available with no active display and its toggle simply tracks whether the mode is None.
        /// </summary>
        public DefaultModeCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext, false, InteractionMode.None)
        {
            ImageName = "iconshock/visualizer_pointer.png";
            Description = Translate("CALVOBEX_VisualizerControl_DefaultMode");
            ShortName = Translate("CALVOBEX_VisualizerControl_DefaultMode_ShortName");

            // Shift plus the 1 key on the main row.
            GestureKey = System.Windows.Input.Key.D1;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }
    }
}
