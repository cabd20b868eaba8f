namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    /// <summary>
    /// Indicates a marker that offers a resize mode serialized by a string.
    /// </summary>
    /// <remarks>
    /// Generally resize only moves one part of an stretched shape. For example
    /// it could move one of the four edges of a rectangle. Sometimes the
    /// shapes in a <see cref="GroupMarker"/> are linked, thus may be
    /// reified, e.g. in <see cref="CirclePolarRegionMarker"/> resizing
    /// one circle would cause the others to appear to resize as well.
    /// </remarks>
    public interface IResizableMarker
    {
        /// <summary>
        /// Resizes this marker in the specified mode.
        /// </summary>
        /// <param name="mode">The resize mode.</param>
        /// <param name="dx">The change in x values.</param>
        /// <param name="dy">The change in y values.</param>
        void Resize(ResizeMode mode, double dx, double dy);
    }

    /// <summary>
    /// Defines a set of resize modes used in the marker interfaces.
    /// </summary>
    public enum ResizeMode
    {
        /// <summary>
        /// The mode is unknown.
        /// </summary>
        Unknown,

        /// <summary>
        /// The top right corner is being resized.
        /// </summary>
        TopRight,

        /// <summary>
        /// The top left corner is being resized.
        /// </summary>
        TopLeft,

        /// <summary>
        /// The bottom right corner is being resized.
        /// </summary>
        BottomRight,

        /// <summary>
        /// The bottom left corner is being resized.
        /// </summary>
        BottomLeft
    }
}
