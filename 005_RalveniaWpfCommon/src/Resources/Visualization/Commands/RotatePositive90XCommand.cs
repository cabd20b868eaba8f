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
    //  Rotates the camera about the positive X axis
    public class RotatePositive90XCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Shift+Left
        /// triggers it, and RotateNegative90XCommand uses Shift+Right.
        /// </summary>
        public RotatePositive90XCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_rotate_positive_90_x.png";
            Description = Translate("CALVOBEX_VisualizerControl_RotatePositive90X");
            ShortName = Translate("CALVOBEX_VisualizerControl_RotatePositive90X_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Left;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }

        /// <summary>
        /// Passes true, the flag every X rotation command here uses, then -90, and false as the
        /// last flag. The Default_RotateAmount commands pass true there. RotateNegative90XCommand
        /// is the mirror with +90.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.RotateCamera(viewPort, true, -90, false);
        }
    }
}
