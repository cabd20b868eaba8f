using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Resources
{
    /// <summary>
    /// Represents an arrow made of a cylinder with a cone at one end.
    /// </summary>
    internal class Arrow2Visual3D : ArrowVisual3D
    {
        #region Properties

        /// <summary>
        /// Total Length represents the total length of the arrow including the head.
        /// </summary>
        public double TotalLength { get { return (double)GetValue(TotalLengthProperty); } set { SetValue(TotalLengthProperty, value); } }

        #endregion

        #region DependencyProperties

        /// <summary>
        /// Identifies the <see cref="TotalLength"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TotalLengthProperty = DependencyProperty.Register("TotalLength", typeof(double), typeof(Arrow2Visual3D),
            new UIPropertyMetadata(1.0, TotalLengthChanged));

        #endregion

        /// <summary>
        /// Callback for the <see cref="TotalLengthProperty"/>.
        /// </summary>
        /// <param name="d">The dependency object that this property is for.</param>
        /// <param name="e">The event args.</param>
        protected static void TotalLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The standard base ArrowVisual3D works by treating the Length property as the *total* length, plus the 
            // HeadLength property.  This means that the actual length is HeadLength + Length.  
            // HelixToolkit is trying to be user-friendly by automatically adjusting the length by subtracting the head length; however,
            // this doesn't work with databinding.  Databinding works the head length separately against the total length, and use the
            // actual length.
            // This code basically provides a view to the base ArrowVisual3D that treats Points, Length and HeadLength the same way.

            var arrow = d as Arrow2Visual3D;
            // Forces the arrow onto the X axis from the origin, so its full length including the
            // head equals TotalLength; for example TotalLength 2 gives points (0,0,0) and (2,0,0).
            if (arrow != null)
            {
                arrow.Point1 = new Point3D(0, 0, 0);
                arrow.Point2 = new Point3D(arrow.TotalLength, 0, 0);
            }
            
            // Still rebuilds the geometry so the new points take effect even when d is not an
            // Arrow2Visual3D.
            MeshElement3D.GeometryChanged(d, e);
        }
    }
}
