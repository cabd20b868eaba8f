namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    /// <summary>
    /// Indicates a marker that can be rotated.
    /// </summary>
    /// <remarks>
    /// This marker is expected to be defined in the center and seen as point
    /// (0, 0) when the rotation should only be based on the angle. Otherwise
    /// it is relative to the origin. For example, in marker <see cref="Line2DMarker"/>
    /// the rotation is based on the angle. It has no origin as ANGLE and ANGLE2
    /// have entirely different perspectives of rotation. (This is similar to other
    /// marker types such as <see cref="RectangleAngledMarker"/>). In contrast, the
    /// marker <see cref="RectanglePolarMarker"/>'s perspective of ANGLE and ROTATE2,
    /// is relative to the center of the rectangle, if you rotate about the
    /// the bounding slice, the angle doesn't appear to change. Marker
    /// <see cref="CirclePolarRegionMarker"/> only supports rotation by angle.
    /// </remarks>
    public interface IRotatableMarker
    {
        /// <summary>
        /// Gets the origin of the rotation and the current rotation around the
        /// origin given the supplied rotation mode.
        /// </summary>
        /// <param name="mode">The rotation mode.</param>
        /// <param name="origin">The origin of the rotation.</param>
        /// <param name="angle">The rotation angle of the marker.</param>
        void GetRotationOrigin(RotationMode mode,
          out MarkerPoint origin, out double angle);

        /// <summary>
        /// Rotates this marker in the specified mode.
        /// </summary>
        /// <param name="mode">The rotation mode.</param>
        /// <param name="angle">The angle to rotate in degrees.</param>
        void Rotate(RotationMode mode, double angle);
    }

    /// <summary>
    /// Defines a set of rotation modes used in the marker interfaces.
    /// </summary>
    public enum RotationMode
    {
        /// <summary>
        /// Defines an unknown rotation mode.
        /// </summary>
        Unknown,

        /// <summary>
        /// Defines the angle rotation mode.
        /// </summary>
        Angle,

        /// <summary>
        /// Defines the angle2 rotation mode.
        /// </summary>
        Angle2
    }
}
