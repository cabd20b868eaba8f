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
    //  Rotates the camera about the positive Y axis
    public class RotatePositiveYCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Alt+Down
        /// triggers it, and RotateNegativeYCommand uses Alt+Up.
        /// </summary>
        public RotatePositiveYCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_rotate_positive_y.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotatePositiveY");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotatePositiveY_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Down;
            GestureModifier = System.Windows.Input.ModifierKeys.Alt;
        }

        /// <summary>
        /// Passes false, the flag every Y rotation command here uses, then the positive
        /// Default_RotateAmount, and true as the last flag. The 90 degree commands pass false
        /// there. RotateNegativeYCommand passes the same amount negated.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.RotateCamera(viewPort, false, CameraDirectionCommand.Default_RotateAmount, true);
        }
    }
}
