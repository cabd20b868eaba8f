/*
 * Makes a HelixToolkit arrow whose length is set by a single value: it always runs from the origin
 * along +X to TotalLength, so TotalLength 5 gives an arrow from (0,0,0) to (5,0,0).
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Resources
{
    using System.Windows;
    using System.Windows.Media.Media3D;
    using HelixToolkit.Wpf;

    internal class Arrow2Visual3D : ArrowVisual3D
    {
        public static readonly DependencyProperty TotalLengthProperty =
            DependencyProperty.Register(
                "TotalLength",
                typeof(double),
                typeof(Arrow2Visual3D),
                new UIPropertyMetadata(1.0, TotalLengthChanged));
        
        public double TotalLength
        {
            get { return (double)GetValue(TotalLengthProperty); }
            set { SetValue(TotalLengthProperty, value); }
        }

        /// <summary>
        /// Hides the base handler with new. It rebuilds both end points from TotalLength before
        /// handing on to GeometryChanged.
        /// </summary>
        protected static new void TotalLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ar = d as Arrow2Visual3D;
            if (ar != null)
            {
                ar.Point1 = new Point3D(0, 0, 0);
                ar.Point2 = new Point3D(ar.TotalLength, 0, 0);
            }

            GeometryChanged(d, e);
        }

    }
}
