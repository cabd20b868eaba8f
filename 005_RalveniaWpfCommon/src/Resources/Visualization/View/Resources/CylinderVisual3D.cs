/*
 * Defines a capped tube that runs straight along the Z axis from the origin to Length, so one
 * dependency property sets its height.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Resources
{
    internal class CylinderVisual3D : TubeVisual3D
    {
        public CylinderVisual3D()
        {
            AddCaps = true;
            // The path is built from whatever Length holds at construction, which is 1.0 unless a
            // value has already been set.
            Path = new Point3DCollection { new Point3D(0, 0, 0), new Point3D(0, 0, Length) };
        }

        /// <summary>
        /// Rebuilds the two-point path from the new Length, then calls GeometryChanged so the tube
        /// mesh is regenerated.
        /// </summary>
        protected static void LengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CylinderVisual3D cylinder = d as CylinderVisual3D;

            if (cylinder != null)
            {
                cylinder.Path.Clear();
                cylinder.Path.Add(new Point3D(0, 0, 0));
                cylinder.Path.Add(new Point3D(0, 0, cylinder.Length));
            }

            GeometryChanged(d, e);
        }

        /// <summary>
        /// Defaults to 1.0, and every change runs LengthChanged.
        /// </summary>
        public static readonly DependencyProperty LengthProperty =
            DependencyProperty.Register("Length", typeof(double), typeof(CylinderVisual3D), new UIPropertyMetadata(1.0, LengthChanged));

        public double Length
        {
            get { return (double)GetValue(LengthProperty); }
            set { SetValue(LengthProperty, value); }
        }
    }
}
