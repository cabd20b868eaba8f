using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    /// <summary>
    /// Defines the type of interaction mode.
    /// </summary>
    public enum InteractionMode
    {
        /// <summary>
        /// None comes first, so it is the default value, 0, of an unset mode.
        /// </summary>
        None,
        Pan,
        Rotate,
        Zoom,
        ObjectSelection,
        AreaSelection,
        SurfaceSelection,
        EdgeSelection,
        PointSelection
    }
}
