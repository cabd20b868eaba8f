/*
 * Stores a selected point on a visual object and gives its global position. The getter turns the
 * point into a transform placed after the object's location and drawing offset.
 */
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Selection
{
    public class PointSelection : SelectionBase
    {
        // ----- Properties
        public GplVector Point { get; private set; }
        public GplTransform Position
        {
            get
            {
                GplTransform transform = new GplTransform(Point);
                // Nothing is cached, so each read reflects the object's current location and
                // offset.
                GplTransform global = VisualObject.Location * VisualObject.DrawingOffset;
                return global * transform;
            }
        }

        // ----- Construction/Destruction
        public PointSelection(VisualObjectBase visualObject, GplVector point)
            : base(visualObject)
        {
            Point = point;
        }
    }
}
