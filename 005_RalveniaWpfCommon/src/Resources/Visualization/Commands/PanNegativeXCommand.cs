/*
 * Pans the active viewport's camera by one default step through the shared
 * CameraDirectionCommand.PanCamera helper. The step goes in the first of the helper's two offset
 * arguments.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Pans the camera along the X axis
    public class PanNegativeXCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Ctrl+Right
        /// triggers it, while PanPositiveXCommand uses Ctrl+Left.
        /// </summary>
        public PanNegativeXCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_pan_negative_x.png";
            Description = Translate("CALVOBEX_VisualizerControl_PanNegativeX");
            ShortName = Translate("CALVOBEX_VisualizerControl_PanNegativeX_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Right;
            GestureModifier = System.Windows.Input.ModifierKeys.Control;
        }

        /// <summary>
        /// Passes the positive Default_PanFactor as the first offset and 0 as the second.
        /// PanPositiveXCommand passes the same factor negated, so the two pan in opposite
        /// directions. Every pan command passes true as the last flag.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.PanCamera(viewPort, CameraDirectionCommand.Default_PanFactor, 0, true);
        }
    }
}
