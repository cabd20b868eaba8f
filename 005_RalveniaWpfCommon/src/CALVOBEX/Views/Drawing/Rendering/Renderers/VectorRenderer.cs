using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;
using Ralvenia.Common.Core.Drawing.Primitives.Visuals;
using Ralvenia.Wpf.Common.Resources.Visualization;

namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers
{
    internal class VectorRenderer : VisualObjectRendererBase
    {
        public VectorRenderer(VectorVisualObject visualObject)
            : base(visualObject)
        {

        }

        /// <summary>
        /// Method that must be implemented by derived classes to perform custom initialization.
        /// Note this method is called in the dispatcher thread.
        /// </summary>
        protected override void OnInitialize()
        {
            var visualObject = (VectorVisualObject)this.VisualObject;

            var visual = new ArrowVisual3D();

            // Two-way bindings copy edits made on the visual back to the visual object as well.
            VisualizerUtils.SetBinding(visual, ArrowVisual3D.HeadLengthProperty, visualObject, nameof(VectorVisualObject.HeadLength), System.Windows.Data.BindingMode.TwoWay);
            VisualizerUtils.SetBinding(visual, ArrowVisual3D.DiameterProperty, visualObject, nameof(VectorVisualObject.Diameter), System.Windows.Data.BindingMode.TwoWay);

            // The position is set via the mesh's transform - the reset of the point coordinates
            // are relative to the actual root coordinate of the mesh.
            visual.Point1 = new System.Windows.Media.Media3D.Point3D(visualObject.StartPoint.X, visualObject.StartPoint.Y, visualObject.StartPoint.Z);
            visual.Point2 = new System.Windows.Media.Media3D.Point3D(visualObject.EndPoint.X, visualObject.EndPoint.Y, visualObject.EndPoint.Z);

            visual.Fill = new SolidColorBrush(VisualizerUtils.ToColor(visualObject.Color));

            // Indexed so picking the arrow's geometry can be traced back to this renderer.
            this.IndexGeometryModelForSelection(visual);

            this.Visual = visual;
        }
    }
}
