/*
 * Pans the active viewport's camera by one default step through the shared
 * CameraDirectionCommand.PanCamera helper. The step goes in the second of the helper's two offset
 * arguments.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Pans the camera along the negative Y axis
    public class PanNegativeYCommand : CameraDirectionCommand
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Ctrl+Up triggers
        /// it, while PanPositiveYCommand uses Ctrl+Down.
        /// </summary>
        public PanNegativeYCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_pan_negative_y.png";
            Description = Translate("CALVOBEX_VisualizerControl_PanNegativeY");
            ShortName = Translate("CALVOBEX_VisualizerControl_PanNegativeY_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Up;
            GestureModifier = System.Windows.Input.ModifierKeys.Control;
        }

        /// <summary>
        /// Passes 0 as the first offset and the negated Default_PanFactor as the second.
        /// PanPositiveYCommand passes the factor unnegated, so the two pan in opposite directions.
        /// Every pan command passes true as the last flag.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            CameraDirectionCommand.PanCamera(viewPort, 0, -CameraDirectionCommand.Default_PanFactor, true);
        }
    }
}
