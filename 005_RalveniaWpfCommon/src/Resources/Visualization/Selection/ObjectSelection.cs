/*
 * Marks a whole visual object as selected. It adds nothing beyond the base selection.
 */
using Ralvenia.Common.Core.Drawing;

namespace Ralvenia.Wpf.Common.Resources.Visualization.Selection
{
    public class ObjectSelection : SelectionBase
    {
        // ----- Construction/Destruction
        public ObjectSelection(VisualObjectBase visualObject)
            : base(visualObject)
        {}
    }
}
