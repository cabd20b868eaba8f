/*
 * Pans the active viewport's camera by one default step through the shared
 * CameraDirectionCommand.PanCamera helper. The step goes in the first of the helper's two offset
 * arguments, with its sign reversed.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Pans the camera along the positive X axis
    public class PanPositiveXCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Ctrl+Left
        /// triggers it, while PanNegativeXCommand uses Ctrl+Right.
        /// </summary>
        public PanPositiveXCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_pan_positive_x.png";
            Description = Translate("CALVOBEX_VisualizerControl_PanPositiveX");
            ShortName = Translate("CALVOBEX_VisualizerControl_PanPositiveX_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Left;
            GestureModifier = System.Windows.Input.ModifierKeys.Control;
        }

        /// <summary>
        /// Passes the negated Default_PanFactor as the first offset and 0 as the second.
        /// PanNegativeXCommand passes the positive factor, so the two pan in opposite directions.
        /// Every pan command passes true as the last flag.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.PanCamera(viewPort, -CameraDirectionCommand.Default_PanFactor, 0, true);
        }
    }
}
