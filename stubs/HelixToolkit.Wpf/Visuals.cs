// Stand-in for HelixToolkit.Wpf's mesh visuals, with only the members this product's callers use: they hold their settings and build no mesh.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public abstract class MeshElement3D : ModelVisual3D
    {
        /// <summary>
        /// Setting Fill leaves Material as it is here; in HelixToolkit it replaces Material with
        /// one made from the brush.
        /// </summary>
        public Brush Fill { get; set; }
        public Material Material { get; set; }
        public bool Visible { get; set; } = true;
        protected static void GeometryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) { }
    }

    public class BoxVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty WidthProperty = Dp.Register<BoxVisual3D, double>(nameof(Width), 1.0), LengthProperty = Dp.Register<BoxVisual3D, double>(nameof(Length), 1.0), HeightProperty = Dp.Register<BoxVisual3D, double>(nameof(Height), 1.0);
        public Point3D Center { get; set; }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Length { get => (double)GetValue(LengthProperty); set => SetValue(LengthProperty, value); }
        public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    }

    public class EllipsoidVisual3D : MeshElement3D
    {
        public Point3D Center { get; set; }
        public double RadiusX { get; set; } = 1;
        public double RadiusY { get; set; } = 1;
        public double RadiusZ { get; set; } = 1;
    }

    public class SphereVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty RadiusProperty = Dp.Register<SphereVisual3D, double>(nameof(Radius), 1.0);
        public Point3D Center { get; set; }
        public double Radius { get => (double)GetValue(RadiusProperty); set => SetValue(RadiusProperty, value); }
    }

    public class TubeVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty DiameterProperty = Dp.Register<TubeVisual3D, double>(nameof(Diameter), 1.0);
        public Point3DCollection Path { get; set; } = new Point3DCollection();
        public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
        public int ThetaDiv { get; set; } = 36;
        public bool AddCaps { get; set; }
    }

    public class ArrowVisual3D : MeshElement3D
    {
        public static readonly DependencyProperty DiameterProperty = Dp.Register<ArrowVisual3D, double>(nameof(Diameter), 1.0), HeadLengthProperty = Dp.Register<ArrowVisual3D, double>(nameof(HeadLength), 3.0);
        public Point3D Point1 { get; set; }
        public Point3D Point2 { get; set; } = new Point3D(0, 0, 10);
        public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
        public double HeadLength { get => (double)GetValue(HeadLengthProperty); set => SetValue(HeadLengthProperty, value); }
    }

    public class GridLinesVisual3D : MeshElement3D
    {
        public double Width { get; set; } = 100;
        public double Length { get; set; } = 100;
    }

    public class SortingVisual3D : ModelVisual3D { }
}
