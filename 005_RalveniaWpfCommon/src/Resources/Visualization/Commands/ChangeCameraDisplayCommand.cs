/*
 * A camera-control command that toggles the visualizer camera between orthographic and perspective
 * projection. Its icon shows the mode that is currently active.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class ChangeCameraDisplayCommand : VisualizerCommandBase
    {
        public ChangeCameraDisplayCommand(ILogService logService, ILanguageService languageService, IVisualizerContext visualizerContext)
            : base(logService, languageService, visualizerContext)
        {
            Description = Translate("CALVOBEX_VisualizerControl_OrthoPerspective");
            ShortName = Translate("CALVOBEX_VisualizerControl_OrthoPerspective_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            // Sets the icon at construction, so it matches the camera before the first execution.
            UpdateImage();
        }

        protected override void OnExecute()
        {
            CameraView camera = VisualizerContext.VisualizerProperties.Camera;

            camera.IsOrthographic = !camera.IsOrthographic;

            UpdateImage();
        }

        private void UpdateImage()
        {
            CameraView camera = VisualizerContext.VisualizerProperties.Camera;

            // Only refreshed here, from the constructor and after OnExecute. A projection change
            // made elsewhere does not update the icon.
            ImageName = camera.IsOrthographic ? "iconshock/visualizer_ortho.png" : "iconshock/visualizer_perspective.png";
        }
    }
}
