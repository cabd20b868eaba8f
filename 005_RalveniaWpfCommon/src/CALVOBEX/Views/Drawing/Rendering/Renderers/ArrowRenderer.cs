/*
 * Builds the arrow for an arrow visual object as an Arrow2Visual3D. Head length, diameter and
 * total length are bound to the object by property name, so later changes to those values reshape
 * the arrow. The fill colour is read once here. The arrow is indexed for selection before it
 * becomes the renderer's visual.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Resources;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Drawing.Rendering.Renderers
{
    internal class ArrowRenderer : VisualObjectRendererBase
    {
        public ArrowRenderer(ArrowVisualObject visualObject)
            : base(visualObject)
        {
        }

        protected override void OnInitialize()
        {
            ArrowVisualObject visualObject = (ArrowVisualObject)base.VisualObject;
            Arrow2Visual3D arrow2Visual3D = new Arrow2Visual3D();
            VisualizerUtils.SetBinding(arrow2Visual3D, ArrowVisual3D.HeadLengthProperty, visualObject, "HeadLength");
            VisualizerUtils.SetBinding(arrow2Visual3D, ArrowVisual3D.DiameterProperty, visualObject, "Diameter");
            VisualizerUtils.SetBinding(arrow2Visual3D, Arrow2Visual3D.TotalLengthProperty, visualObject, "TotalLength");
            // Unlike the three sizes above, Color is not bound, so this brush keeps the colour
            // read at initialization.
            arrow2Visual3D.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visualObject.Color));
            IndexGeometryModelForSelection(arrow2Visual3D);
            base.Visual = arrow2Visual3D;
        }
    }
}
