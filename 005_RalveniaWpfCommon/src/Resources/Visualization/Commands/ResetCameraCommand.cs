/*
 * Returns the visualizer camera to one fixed perspective pose and fits the viewport to the scene,
 * triggered by F with no modifiers. OnExecute sets the projection, clip planes, directions and
 * position on the shared camera. OnProcessViewPort then zooms the HelixViewport3D to the scene
 * extents.
 */
using HelixToolkit.Wpf;

using Ralvenia.Common.Core.Logging;

using System.Windows.Input;
using Ralvenia.Common.Core.Language;
using System.Windows.Media.Media3D;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands
{
    public class ResetCameraCommand : VisualizerViewPortCommandBase
    {
        public ResetCameraCommand(
          ILogService logService,
          ILanguageService languageService,
          IVisualizerContext visualizerContext
          )
            : base(logService, languageService, visualizerContext)
        {
            ImageName = "iconshock/visualizer_reset.png";
            Description = Translate("CALVOBEX_VisualizerControl_ResetCamera");
            ShortName = Translate("CALVOBEX_VisualizerControl_ResetCamera_ShortName");
            Category = Translate("CALVOBEX_VisualizerControl_Category_CameraControl");
            GestureKey = Key.F;
            GestureModifier = ModifierKeys.None;
        }

        protected override void OnExecute()
        {
            CameraView targetCamera = VisualizerContext.VisualizerProperties.Camera;

            // Forces perspective even if the camera was orthographic.
            targetCamera.IsOrthographic = false;

            // Objects nearer than one unit to the camera are clipped.
            targetCamera.NearPlaneDistance = 1;

            // An infinite far plane means no distant geometry is clipped.
            targetCamera.FarPlaneDistance = double.PositiveInfinity;

            targetCamera.LookDirection = new Vector3D(-225603.988683786, 3085.182751231260, -87542.0605661869);
            targetCamera.UpDirection = new Vector3D(-0.36, 0, 0.93);

            // Position is set after both directions, completing the pose.
            targetCamera.Position = new System.Windows.Media.Media3D.Point3D(1148.95134317229, -121.039721475198, 346.014597427205);
        }

        protected override void OnProcessViewPort(HelixViewport3D viewPort)
        {
            // Fits the camera to the whole scene with no animation time, so the view jumps at
            // once. This can move the camera away from the position set in OnExecute.
            viewPort.ZoomExtents(0);
        }
    }
}
