// Stand-in for HelixToolkit.Wpf's manipulators, with only the members this product's callers use.
// They hold their settings only: no geometry is built, no drag is handled and the view ray meets no plane.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public abstract class Manipulator : UIElement3D
    {
        public static readonly DependencyProperty ValueProperty = Dp.Register<Manipulator, double>(nameof(Value), 0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault);
        public static readonly DependencyProperty TargetTransformProperty = Dp.Register<Manipulator, Transform3D>(nameof(TargetTransform), null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault);
        protected GeometryModel3D Model { get; } = new GeometryModel3D();
        public Color Color { get; set; }
        public Point3D Position { get; set; }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Transform3D TargetTransform { get => (Transform3D)GetValue(TargetTransformProperty); set => SetValue(TargetTransformProperty, value); }
        protected Viewport3D ParentViewport { get { DependencyObject d = this; while (d != null && !(d is Viewport3D)) d = VisualTreeHelper.GetParent(d); return (Viewport3D)d; } }
        protected static void UpdateGeometry(DependencyObject d, DependencyPropertyChangedEventArgs e) { }
        protected abstract void UpdateGeometry();
        /// <summary>
        /// These return their input unchanged, where HelixToolkit applies the element's transforms
        /// between local and world space.
        /// </summary>
        protected Point3D ToWorld(Point3D p) => p;
        protected Vector3D ToWorld(Vector3D v) => v;
        protected Point3D ToLocal(Point3D p) => p;
        protected Point3D? GetHitPlanePoint(Point p, Point3D position, Vector3D normal) => null;
    }

    public class TranslateManipulator : Manipulator
    {
        public static readonly DependencyProperty LengthProperty = Dp.Register<TranslateManipulator, double>(nameof(Length), 2.0);
        public Vector3D Direction { get; set; } = new Vector3D(0, 0, 1);
        public double Diameter { get; set; } = 0.2;
        public double Length { get => (double)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
        protected override void UpdateGeometry() { }
    }

    public class RotateManipulator : Manipulator
    {
        public static readonly DependencyProperty DiameterProperty = Dp.Register<RotateManipulator, double>(nameof(Diameter), 3.0), InnerDiameterProperty = Dp.Register<RotateManipulator, double>(nameof(InnerDiameter), 2.5);
        public Vector3D Axis { get; set; } = new Vector3D(0, 0, 1);
        public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
        public double InnerDiameter { get => (double)GetValue(InnerDiameterProperty); set => SetValue(InnerDiameterProperty, value); }
        protected override void UpdateGeometry() { }
    }
}
