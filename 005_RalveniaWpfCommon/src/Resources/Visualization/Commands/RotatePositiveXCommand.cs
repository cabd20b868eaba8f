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
    //  Rotates the camera about the positive X axis
    public class RotatePositiveXCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Alt+Left
        /// triggers it, and RotateNegativeXCommand uses Alt+Right.
        /// </summary>
        public RotatePositiveXCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_rotate_positive_x.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotatePositiveX");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotatePositiveX_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Left;
            GestureModifier = System.Windows.Input.ModifierKeys.Alt;
        }

        /// <summary>
        /// Passes true, the flag every X rotation command here uses, then the negated
        /// Default_RotateAmount, and true as the last flag. The 90 degree commands pass false
        /// there. RotateNegativeXCommand passes the amount unnegated.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.RotateCamera(viewPort, true, -CameraDirectionCommand.Default_RotateAmount, true);
        }
    }
}
