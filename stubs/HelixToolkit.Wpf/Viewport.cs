// Stand-in for HelixToolkit.Wpf's HelixViewport3D and CameraController, with only the members this product's callers use.
// The viewport holds a plain WPF Viewport3D and camera and never changes the camera: zoom, pan, rotate and zoom-to-fit do nothing, and Orthographic only keeps the flag.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    [ContentProperty(nameof(Children))]
    public class HelixViewport3D : ContentControl
    {
        public static readonly RoutedEvent CameraChangedEvent = EventManager.RegisterRoutedEvent(nameof(CameraChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HelixViewport3D));
        public HelixViewport3D() { Viewport.Camera = new PerspectiveCamera(); Content = CameraController = new CameraController(this) { Child = Viewport }; }
        public event RoutedEventHandler CameraChanged { add => AddHandler(CameraChangedEvent, value); remove => RemoveHandler(CameraChangedEvent, value); }
        public Viewport3D Viewport { get; } = new Viewport3D();
        public CameraController CameraController { get; }
        public Visual3DCollection Children => Viewport.Children;
        public ProjectionCamera Camera { get => (ProjectionCamera)Viewport.Camera; set => Viewport.Camera = value; }
        public bool Orthographic { get; set; }
        /// <summary>
        /// Gestures and cursors are only stored here; HelixToolkit binds its mouse input to them.
        /// </summary>
        public InputGesture PanGesture2 { get; set; }
        public InputGesture ZoomGesture2 { get; set; }
        public InputGesture RotateGesture { get; set; }
        public InputGesture RotateGesture2 { get; set; }
        public InputGesture ChangeFieldOfViewGesture { get; set; }
        public Cursor PanCursor { get; set; }
        public Cursor ZoomCursor { get; set; }
        public Cursor RotateCursor { get; set; }
        public void ZoomExtents(double animationTime = 0) { }
    }

    public class CameraController : Decorator
    {
        public static readonly RoutedCommand PanCommand = new RoutedCommand(), ZoomCommand = new RoutedCommand(), RotateCommand = new RoutedCommand();
        private readonly HelixViewport3D owner;
        internal CameraController(HelixViewport3D owner) { this.owner = owner; }
        public Point3D CameraTarget => owner.Camera.Position + owner.Camera.LookDirection;
        public Vector3D CameraUpDirection { get; set; } = new Vector3D(0, 0, 1);
        public void Zoom(double delta) { }
        public void AddPanForce(double dx, double dy) { }
        public void AddRotateForce(double dx, double dy) { }
    }
}
