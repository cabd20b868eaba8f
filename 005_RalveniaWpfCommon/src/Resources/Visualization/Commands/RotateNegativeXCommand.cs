/*
 * Turns the active viewport's camera by one Default_RotateAmount step through the shared
 * CameraDirectionCommand.RotateCamera helper. The Shift-key commands turn by a fixed 90 degrees
 * instead.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Rotates the camera about the negative X axis
    public class RotateNegativeXCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Alt+Right
        /// triggers it, and RotatePositiveXCommand uses Alt+Left.
        /// </summary>
        public RotateNegativeXCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_rotate_negative_x.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotateNegativeX");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotateNegativeX_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Right;
            GestureModifier = System.Windows.Input.ModifierKeys.Alt;
        }

        /// <summary>
        /// Passes true, the flag every X rotation command here uses, then the positive
        /// Default_RotateAmount, and true as the last flag. The 90 degree commands pass false
        /// there. RotatePositiveXCommand passes the same amount negated.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.RotateCamera(viewPort, true, CameraDirectionCommand.Default_RotateAmount, true);
        }
    }
}
