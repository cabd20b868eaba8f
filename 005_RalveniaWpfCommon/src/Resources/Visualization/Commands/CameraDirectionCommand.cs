using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Commands;

public abstract class CameraDirectionCommand : VisualizerViewPortCommandBase {
    public static double Default_PanFactor = 0.001;
    public static double Default_RotateAmount = 1;

    public static void PanCamera(HelixViewport3D viewPort, double panXFactor, double panYFactor, bool useForce) {
        Point3D target = viewPort.CameraController.CameraTarget;
        double PanFactor, PanX, PanY;
        // Pan offsets scale with the camera-to-target distance, so a factor of 0.001 at distance
        // 500 moves 0.5 units. At distance zero nothing moves.
        double type = (viewPort.Camera.Position - target).Length;
        PanFactor = type;
        PanX = panXFactor * PanFactor;
        PanY = panYFactor * PanFactor;

        if (useForce) {
            // In force mode the controller receives the scaled offsets and the camera is not moved
            // here.
            viewPort.CameraController.AddPanForce(PanX, PanY);
            return;
        }

        if (viewPort.Camera is PerspectiveCamera perspectiveCamera) {
            // Calculate the new position by translating the camera along its local axes
            // Calculate the camera's look direction (normalized)

            Vector3D lookDirection = perspectiveCamera.LookDirection;
            lookDirection.Normalize();

            // Calculate camera's right and up vectors for panning
            Vector3D upVector = viewPort.CameraController.CameraUpDirection;

            // Calculate the right vector using cross product of the camera's look direction and upVector
            Vector3D rightVector = Vector3D.CrossProduct(lookDirection, upVector);
            // Normalized so the pan distance does not depend on the angle between the look and up
            // directions.
            rightVector.Normalize();

            // Movement is composed of X along the rightVector (for horizontal panning) and Y along the upVector (for vertical panning)
            Vector3D movement = rightVector * PanX + upVector * PanY;
            // Only the position changes, so the view slides without turning.
            perspectiveCamera.Position += movement;
        }

        if (viewPort.Camera is OrthographicCamera orthographicCamera) {
            Vector3D lookDirection = orthographicCamera.LookDirection;
            lookDirection.Normalize();

            // Calculate camera's right and up vectors for panning
            Vector3D upVector = viewPort.CameraController.CameraUpDirection;
            Vector3D rightVector = Vector3D.CrossProduct(lookDirection, upVector);
            rightVector.Normalize();

            // Calculate the movement vector for panning
            Vector3D movement = rightVector * PanX + upVector * PanY;

            // Apply the movement to the camera's position
            orthographicCamera.Position += movement;
            orthographicCamera.LookDirection += new Vector3D(0, 0, 0);
        }

    }


    public static void RotateCamera(HelixViewport3D viewPort, bool xDirection, double angle, bool useForce) {
        if (useForce) {
            // The angle goes to exactly one axis of the rotate force.
            double x = xDirection ? angle : 0;
            double y = !xDirection ? angle : 0;
            viewPort.CameraController.AddRotateForce(x, y);
            return;
        }

        Point3D target = viewPort.CameraController.CameraTarget;
        Vector3D direction = viewPort.Camera.Position - target;
        // Rotation angles are in degrees. Horizontal turns use the controller's up direction as
        // the axis, while vertical turns use the camera's right direction.
        Vector3D upDirection = viewPort.CameraController.CameraUpDirection;
        Vector3D rotationAxis = xDirection ? upDirection : Vector3D.CrossProduct(viewPort.Camera.LookDirection, upDirection);
        RotateTransform3D rotateTransform = new RotateTransform3D(new AxisAngleRotation3D(rotationAxis, -angle));
        Vector3D newDirection = rotateTransform.Transform(direction);
        viewPort.Camera.Position = target + newDirection;
        // The look direction is rebuilt from the new position so the camera keeps facing the
        // target.
        viewPort.Camera.LookDirection = target - viewPort.Camera.Position;
    }

    public CameraDirectionCommand(Ralvenia.Common.Core.Logging.ILogService logService, Ralvenia.Common.Core.Language.ILanguageService languageService, IVisualizerContext visualizerContext) : base(logService, languageService, visualizerContext) {
    }

    protected override void OnExecute() {
    }
}
