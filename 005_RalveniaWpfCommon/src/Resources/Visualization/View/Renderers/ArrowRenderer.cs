/*
 * Renders an arrow visual object as a Helix arrow. Head length, diameter and total length are
 * bound two-way, so a change on either the object or the 3D element reaches the other. The fill is
 * taken from the object's color once, and the element is then indexed for selection.
 */
using System.Windows.Data;
using System.Windows.Media;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Resources;
using HelixToolkit.Wpf;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class ArrowRenderer : VisualObjectRendererBase
    {
        public ArrowRenderer(ArrowVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            var visual = (ArrowVisualObject) VisualObject;
            var result = new Arrow2Visual3D();

            VisualizerUtils.SetBinding(result, HelixToolkit.Wpf.ArrowVisual3D.HeadLengthProperty, visual, nameof(visual.HeadLength), BindingMode.TwoWay);
            VisualizerUtils.SetBinding(result, ArrowVisual3D.DiameterProperty, visual, nameof(visual.Diameter), BindingMode.TwoWay);
            VisualizerUtils.SetBinding(result, Arrow2Visual3D.TotalLengthProperty, visual, nameof(visual.TotalLength), BindingMode.TwoWay);

            // The color is converted and copied here rather than bound, so this renderer does not
            // itself follow later color changes on the object.
            result.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visual.Color));

            IndexGeometryModelForSelection(result);

            Visual = result;
        }
    }
}
