/*
 * Zooms the viewport camera in by one fixed step through HelixToolkit's camera controller. All of
 * its work is in the viewport callback.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;


namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Zooms in the display
    public class ZoomInCommand : VisualizerViewPortCommandBase
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; Shift+Z triggers
        /// it, while plain Z zooms out.
        /// </summary>
        public ZoomInCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_zoom_in.png";
            Description = Translate("CALVOBEX_VisualizerControl_ZoomIn");
            ShortName = Translate("CALVOBEX_VisualizerControl_ZoomIn_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Z;
            GestureModifier = System.Windows.Input.ModifierKeys.Shift;
        }

        /// <summary>
        /// Left empty, so the zoom happens only in OnProcessViewPort.
        /// </summary>
        protected override void OnExecute()
        {
            
        }

        /// <summary>
        /// Passes -0.25 to CameraController.Zoom, the negated step of ZoomOutCommand's 0.25, so the
        /// two move the camera in opposite directions by the same amount.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            viewPort.CameraController.Zoom(-0.25);
        }
    }
}
