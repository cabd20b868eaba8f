/*
 * Resets the visualizer camera to a fixed perspective pose and binds the command to Shift+R. Only
 * the camera's projection mode, clipping planes and orientation are written; nothing in the scene
 * changes.
 */
using System;
using System.Windows.Input;
using System.Windows.Media.Media3D;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    /// <summary>
    /// Resets the camera view.
    /// </summary>
    public class ResetCameraCommand : VisualizerCommandBase
    {
        #region Construction

        /// <summary>
        /// Creates a new <see cref="ResetCameraCommand"/> instance.
        /// </summary>
        public ResetCameraCommand(Ralvenia.Common.Core.Logging.ILogService logService, Ralvenia.Common.Core.Language.ILanguageService languageService, IVisualizerService visualizerService)
            : base(logService, languageService, visualizerService)
        {
            ImageName = "iconshock/visualizer_reset.png";
            Description = Translate("CALVOBEX_VisualizerControl_ResetCamera");
            ShortName = Translate("CALVOBEX_VisualizerControl_ResetCamera_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_Camera");
            // Together with the modifier below, this binds the command to Shift+R.
            GestureKey = Key.R;
            GestureModifier = ModifierKeys.Shift;
        }

        #endregion

        #region Protected Methods

        protected override void OnExecute()
        {
            CameraView camera = VisualizerService.Camera;

            // Switches back to perspective in case orthographic mode was on. The near plane is set
            // to 1 and the far plane to infinity, so distant geometry is not clipped.
            camera.IsOrthographic = false;
            camera.NearPlaneDistance = 1;
            camera.FarPlaneDistance = Double.PositiveInfinity;

            // top left front
            camera.LookDirection = new Vector3D(-225603.988683786, 3085.18275123126, -87542.0605661869);
            camera.UpDirection = new Vector3D(-0.36, 0, 0.93);
            camera.Position = new Point3D(1148.95134317229, -121.039721475198, 346.014597427205);
        }
        #endregion
    }
}
