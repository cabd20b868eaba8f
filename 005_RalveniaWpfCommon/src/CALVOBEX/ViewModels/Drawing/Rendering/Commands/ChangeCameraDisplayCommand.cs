/*
 * Toggles the visualizer camera between orthographic and perspective projection. The toolbar icon
 * always shows the current mode. UpdateImage reads the camera's flag each time, so the icon cannot
 * drift from the camera's state.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    public class ChangeCameraDisplayCommand : VisualizerCommandBase
    {
        //********************************************************************************
        public ChangeCameraDisplayCommand(ILogService logService, ILanguageService languageService, IVisualizerService visualizerService)
            : base(logService, languageService, visualizerService)
        {
            //Description
            this.Description = Translate("CALVOBEX_VisualizerControl_OrthoPerspective");

            //Short name
            this.ShortName = Translate("CALVOBEX_VisualizerControl_OrthoPerspective_ShortName");

            //Category
            this.Category = Translate("CALVOBEX_VisualizerControl_Category_Camera");

            // Sets the icon from the camera's current mode at construction. Without this, no image
            // is set until the first toggle.
            UpdateImage();

        }

        //********************************************************************************
        protected override void OnExecute()
        {
            var camera = this.VisualizerService.Camera;
            // Flips the projection in place on the shared camera. The icon is refreshed afterwards
            // so it shows the new mode rather than the previous one.
            camera.IsOrthographic = !camera.IsOrthographic;

            UpdateImage();

        }

        private void UpdateImage()
        {
            var camera = this.VisualizerService.Camera;
            // The orthographic flag alone chooses between exactly these two icons.
            this.ImageName = (camera.IsOrthographic) ? "iconshock/visualizer_ortho.png" : "iconshock/visualizer_perspective.png";
        }
    }
}
