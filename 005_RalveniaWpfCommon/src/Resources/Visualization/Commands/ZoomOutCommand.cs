/*
 * Zooms the viewport camera out by one fixed step through HelixToolkit's camera controller. All of
 * its work is in the viewport callback.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Visualization.Commands.Base;


namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    //  Zooms out the display
    public class ZoomOutCommand : VisualizerViewPortCommandBase
    {
        /// <summary>
        /// Listed under camera control and offered only in the context menu scope; plain Z with no
        /// modifier triggers it, while Shift+Z zooms in.
        /// </summary>
        public ZoomOutCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_zoom_out.png";
            Description = Translate("CALVOBEX_VisualizerControl_ZoomOut");
            ShortName = Translate("CALVOBEX_VisualizerControl_ZoomOut_ShortName");

            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            Scope = VisualizerCommandScope.ContextMenu;
            GestureKey = System.Windows.Input.Key.Z;
            GestureModifier = System.Windows.Input.ModifierKeys.None;
        }

        /// <summary>
        /// Left empty, so the zoom happens only in OnProcessViewPort.
        /// </summary>
        protected override void OnExecute()
        {
        }

        /// <summary>
        /// Passes +0.25 to CameraController.Zoom, the same step ZoomInCommand passes negated, so
        /// the two commands move the camera by equal amounts in opposite directions.
        /// </summary>
        protected override void OnProcessViewPort(HelixToolkit.Wpf.HelixViewport3D viewPort)
        {
            viewPort.CameraController.Zoom(0.25);
        }
    }
}
