/*
 * Draws an XYZ triad for an axis visual object: three arrows with the object's head length,
 * diameter and total length, coloured red, green and blue and grouped under one parent visual. The
 * sizes are copied once at initialization rather than bound, so the arrows keep the values read
 * here. No geometry is indexed for selection in this renderer.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Resources;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    internal class AxisRenderer : VisualObjectRendererBase
    {
        public AxisRenderer(AxisVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            AxisVisualObject visualObject = (AxisVisualObject)base.VisualObject;
            ModelVisual3D modelVisual3D = new ModelVisual3D();
            double totalLength = visualObject.TotalLength;
            double headLength = visualObject.HeadLength;
            Arrow2Visual3D xAxis = new Arrow2Visual3D();
            xAxis.HeadLength = headLength;
            xAxis.Diameter = visualObject.Diameter;
            xAxis.TotalLength = totalLength;
            // The red arrow has no transform; the green and blue ones are rotations of that same
            // arrow, so their directions follow from its default one.
            xAxis.Fill = new SolidColorBrush(System.Windows.Media.Colors.Red);
            Arrow2Visual3D yAxis = new Arrow2Visual3D();
            yAxis.HeadLength = headLength;
            yAxis.Diameter = visualObject.Diameter;
            yAxis.TotalLength = totalLength;
            yAxis.Fill = new SolidColorBrush(System.Windows.Media.Colors.Green);
            // Rotating +90° about Z carries the +X direction onto +Y.
            yAxis.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 90.0));
            Arrow2Visual3D zAxis = new Arrow2Visual3D();
            zAxis.HeadLength = headLength;
            zAxis.Diameter = visualObject.Diameter;
            zAxis.TotalLength = totalLength;
            zAxis.Fill = new SolidColorBrush(System.Windows.Media.Colors.Blue);
            // Rotating -90° about Y carries +X onto +Z: with x' = x·cos θ + z·sin θ and z' =
            // -x·sin θ + z·cos θ at θ = -90°, the point (1, 0, 0) goes to (0, 0, 1).
            zAxis.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), -90.0));
            modelVisual3D.Children.Add(xAxis);
            modelVisual3D.Children.Add(yAxis);
            modelVisual3D.Children.Add(zAxis);
            base.Visual = modelVisual3D;
        }
    }
}
