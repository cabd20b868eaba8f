/*
 * Turns the active viewport's camera by a fixed 90 degrees through the shared
 * CameraDirectionCommand.RotateCamera helper. This happens instead of the smaller
 * Default_RotateAmount step used by the Alt-key rotation commands.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Rotates the camera about the negative Y axis
    public class RotateNegative90YCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Shift+Up
        /// triggers it, and RotatePositive90YCommand uses Shift+Down.
        /// </summary>
        public RotateNegative90YCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_rotate_negative_90_y.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotateNegative90Y");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotateNegative90Y_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Up;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }

        /// <summary>
        /// Passes false, the flag every Y rotation command here uses, then -90, and false as the
        /// last flag. This sign is opposite to RotateNegative90XCommand, which passes +90;
        /// RotatePositive90YCommand passes +90 with the same false flag.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.RotateCamera(viewPort, false, -90, false);
        }
    }
}
