using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Resources
{
    /// <summary>
    /// Custom renderer for the Cylinder
    /// </summary>
    internal class CylinderVisual3D : TubeVisual3D
    {
        public CylinderVisual3D()
        {
            // Caps close both ends of the tube so it is drawn as a solid cylinder.
            this.AddCaps = true;
        }
        /// <summary>
        /// Gets or sets the length of the cylinder.
        /// </summary>
        public double Length { get { return (double)GetValue(LengthProperty); } set { SetValue(LengthProperty, value); } }

        /// <summary>
        /// Identifies the <see cref="Length"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LengthProperty = DependencyProperty.Register("Length", typeof(double), typeof(CylinderVisual3D),
            new UIPropertyMetadata(1.0, LengthChanged));

        /// <summary>
        /// Called when the Length property has changed.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> that has the property.</param>
        /// <param name="e">The event arguments.</param>
        protected static void LengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cylinder = d as CylinderVisual3D;
            if (cylinder != null)
            {
                // The path is cleared first so it always holds exactly two points, a straight run
                // along Z from 0 to Length; for example Length 3 ends at (0,0,3).
                cylinder.Path.Clear();
                cylinder.Path.Add(new Point3D(0, 0, 0));
                cylinder.Path.Add(new Point3D(0, 0, cylinder.Length));
            }
            
            // Rebuilds the mesh from the new path.
            MeshElement3D.GeometryChanged(d, e);
            
        } 
    }
}
