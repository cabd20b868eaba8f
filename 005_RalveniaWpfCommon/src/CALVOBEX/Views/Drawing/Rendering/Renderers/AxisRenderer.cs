using System.Windows.Media;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Resources;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    /// <summary>
    /// Draws a coordinate triad sized from the axis object: red X, green Y and blue Z.
    /// </summary>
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
            // Sizes are read once here, so later changes to the axis object do not redraw the
            // triad.
            double totalLength = visualObject.TotalLength;
            double headLength = visualObject.HeadLength;
            Arrow2Visual3D arrow2Visual3D = new Arrow2Visual3D();
            arrow2Visual3D.HeadLength = headLength;
            arrow2Visual3D.Diameter = visualObject.Diameter;
            arrow2Visual3D.TotalLength = totalLength;
            arrow2Visual3D.Fill = new SolidColorBrush(System.Windows.Media.Colors.Red);
            Arrow2Visual3D arrow2Visual3D2 = new Arrow2Visual3D();
            arrow2Visual3D2.HeadLength = headLength;
            arrow2Visual3D2.Diameter = visualObject.Diameter;
            arrow2Visual3D2.TotalLength = totalLength;
            arrow2Visual3D2.Fill = new SolidColorBrush(System.Windows.Media.Colors.Green);
            // Arrows point along X by default; turning 90 degrees about Z gives Y.
            arrow2Visual3D2.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 0.0, 1.0), 90.0));
            Arrow2Visual3D arrow2Visual3D3 = new Arrow2Visual3D();
            arrow2Visual3D3.HeadLength = headLength;
            arrow2Visual3D3.Diameter = visualObject.Diameter;
            arrow2Visual3D3.TotalLength = totalLength;
            arrow2Visual3D3.Fill = new SolidColorBrush(System.Windows.Media.Colors.Blue);
            // Turning -90 degrees about Y brings the X arrow onto Z.
            arrow2Visual3D3.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0.0, 1.0, 0.0), -90.0));
            modelVisual3D.Children.Add(arrow2Visual3D);
            modelVisual3D.Children.Add(arrow2Visual3D2);
            modelVisual3D.Children.Add(arrow2Visual3D3);
            base.Visual = modelVisual3D;
        }
    }
}
