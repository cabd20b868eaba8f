using System.Linq;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Wpf.Common.Resources.Visualization.Selection;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Tells which kinds of selection a visual object currently holds, so a renderer can pick its
    /// highlight.
    /// </summary>
    public static class SelectionExtensions
    {
        /// <summary>Gets whether the whole object is selected.</summary>
        public static bool IsObjectSelected(this VisualObjectBase visualObject)
        {
            return visualObject.Selections.OfType<ObjectSelection>().Any();
        }

        /// <summary>Gets whether a surface of the object is selected.</summary>
        public static bool IsSurfaceSelected(this VisualObjectBase visualObject)
        {
            return visualObject.Selections.OfType<SurfaceSelection>().Any();
        }

        /// <summary>Gets whether an edge of the object is selected.</summary>
        public static bool IsEdgeSelected(this VisualObjectBase visualObject)
        {
            return visualObject.Selections.OfType<EdgeSelection>().Any();
        }

        /// <summary>Gets whether a point of the object is selected.</summary>
        public static bool IsPointSelected(this VisualObjectBase visualObject)
        {
            return visualObject.Selections.OfType<PointSelection>().Any();
        }
    }
}
