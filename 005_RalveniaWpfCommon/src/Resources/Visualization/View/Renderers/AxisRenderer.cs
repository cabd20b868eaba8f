/*
 * Renders an axis visual object as three arrows of equal head length, diameter and total length,
 * colored red, green and blue and grouped under one parent. The sizes are copied once at
 * initialization rather than bound, so later changes to the object's lengths or diameter do not
 * reach the arrows.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Resources;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class AxisRenderer : VisualObjectRendererBase
    {
        public AxisRenderer(AxisVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            var visual               = (AxisVisualObject) VisualObject;
            var result               = new ModelVisual3D();
            var totalLength          = visual.TotalLength;
            var headLength           = visual.HeadLength;

            var xElement = new Arrow2Visual3D();
            xElement.HeadLength = headLength;
            xElement.Diameter = visual.Diameter;
            xElement.TotalLength = totalLength;
            xElement.Fill = new SolidColorBrush(Colors.Red);

            var yElement = new Arrow2Visual3D();
            yElement.HeadLength = headLength;
            yElement.Diameter = visual.Diameter;
            yElement.TotalLength = totalLength;
            yElement.Fill = new SolidColorBrush(Colors.Green);
            // Rotating +90° about Z turns the +X direction into +Y: (1, 0, 0) becomes (0, 1, 0).
            yElement.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), +90));

            var zElement = new Arrow2Visual3D();
            zElement.HeadLength = headLength;
            zElement.Diameter = visual.Diameter;
            zElement.TotalLength = totalLength;
            zElement.Fill = new SolidColorBrush(Colors.Blue);
            // Rotating -90° about Y turns +X into +Z: with cos = 0 and sin = -1, x' = x·cos +
            // z·sin = 0 and z' = -x·sin + z·cos = 1.
            zElement.Transform = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), -90));

            result.Children.Add(xElement);
            result.Children.Add(yElement);
            result.Children.Add(zElement);

            Visual = result;
        }
    }
}
