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
    //  Rotates the camera about the positive Y axis
    public class RotatePositive90YCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Shift+Down
        /// triggers it, and RotateNegative90YCommand uses Shift+Up.
        /// </summary>
        public RotatePositive90YCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_rotate_positive_90_y.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotatePositive90Y");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotatePositive90Y_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Down;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }

        /// <summary>
        /// Passes false, the flag every Y rotation command here uses, then +90, and false as the
        /// last flag. This sign is opposite to RotatePositive90XCommand, which passes -90;
        /// RotateNegative90YCommand is the mirror with -90.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.RotateCamera(viewPort, false, 90, false);
        }
    }
}
