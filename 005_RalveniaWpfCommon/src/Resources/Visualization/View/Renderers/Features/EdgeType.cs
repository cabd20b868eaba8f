namespace Ralvenia.Wpf.Common.Resources.Visualization.View.Renderers.Features
{
    /// <summary>
    /// Defines the type of edge.
    /// </summary>
    public enum EdgeType
    {
        /// <summary>
        /// Unknown comes first, so it is the default value, 0, of an unset edge type.
        /// </summary>
        Unknown,
        Line,
        Circle,
        Ellipse,
        Hyperbola,
        Parabola,
        BSplineCurve,
        BezierCurve,
        /// <summary>
        /// Covers curves that match none of the named kinds.
        /// </summary>
        OtherCurve
    }
}
