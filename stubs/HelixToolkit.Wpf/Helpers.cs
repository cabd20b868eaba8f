// Stand-in for HelixToolkit.Wpf's helper classes and ModelImporter, with only the members this product's callers use.
// Nothing is measured, rendered or parsed: bounds are empty, bitmaps blank and imported models empty.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public static class MaterialHelper { public static Material CreateMaterial(Color color) => new DiffuseMaterial(new SolidColorBrush(color)); }

    public static class Materials
    {
        public static readonly Material Yellow = MaterialHelper.CreateMaterial(Colors.Yellow);
        static Materials() => Yellow.Freeze();
    }

    public static class Transform3DHelper { public static Transform3D CombineTransform(Transform3D t1, Transform3D t2) => new MatrixTransform3D(t1.Value * t2.Value); }

    public static class Visual3DHelper
    {
        public static Rect3D FindBounds(Visual3D visual, Transform3D transform) => Rect3D.Empty;
        public static Rect3D FindBounds(Visual3DCollection children) => Rect3D.Empty;
    }

    public static class Viewport3DHelper
    {
        public static BitmapSource RenderBitmap(Viewport3D view, double width, double height, Brush background, int m = 1) => new RenderTargetBitmap((int)(width * m), (int)(height * m), 96, 96, PixelFormats.Pbgra32);
    }

    /// <summary>
    /// The path is ignored, so a missing or unsupported file gives an empty group; HelixToolkit
    /// throws.
    /// </summary>
    public class ModelImporter { public Model3DGroup Load(string path) => new Model3DGroup(); }

    internal static class Dp
    {
        internal static DependencyProperty Register<TOwner, T>(string name, T defaultValue, FrameworkPropertyMetadataOptions options = 0) => DependencyProperty.Register(name, typeof(T), typeof(TOwner), new FrameworkPropertyMetadata(defaultValue, options));
    }
}
