/*
 * Stores a selected surface of a visual object and computes where the surface's centroid lies in
 * global space. The getter wraps the centroid in a transform and places it after the object's
 * location and drawing offset.
 */
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Selection
{
    public class SurfaceSelection : SelectionBase
    {
        // ----- Properties
        public Surface Surface { get; private set; }
        public GplTransform CentroidPosition
        {
            get
            {
                GplTransform transform = new GplTransform(Surface.Centroid);
                // Location is multiplied by the offset first, so the centroid is expressed in the
                // object's offset frame before the global placement.
                GplTransform global = VisualObject.Location * VisualObject.DrawingOffset;
                return global * transform;
            }
        }

        // ----- Construction/Destruction
        public SurfaceSelection(VisualObjectBase visualObject, Surface surface)
            : base(visualObject)
        {
            Surface = surface;
        }
    }
}
