/*
 * Stores a selected edge of a visual object and computes where that edge's centroid lies in global
 * space. The getter builds a transform from the centroid and places it after the object's location
 * and drawing offset.
 */
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Selection
{
    public class EdgeSelection : SelectionBase
    {
        // ----- Properties
        public EdgeBase Edge { get; private set; }
        public GplTransform CentroidPosition
        {
            get
            {
                GplTransform transform = new GplTransform(Edge.Centroid);
                // This is recomputed on every read, so the result follows the object after it
                // moves. A null edge makes the getter throw.
                GplTransform global = VisualObject.Location * VisualObject.DrawingOffset;
                return global * transform;
            }
        }

        // ----- Construction/Destruction
        public EdgeSelection(VisualObjectBase visualObject, EdgeBase edge)
            : base(visualObject)
        {
            Edge = edge;
        }
    }
}
