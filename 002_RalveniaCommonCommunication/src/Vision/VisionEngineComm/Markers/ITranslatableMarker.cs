using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    /// <summary>
    /// Indicates a marker that offers a translation mode for move serialized 
    /// by a string.
    /// </summary>    
    public interface ITranslatableMarker
    {
        /// <summary>
        /// Moves this marker in the specified mode.
        /// </summary>
        /// <param name="mode">the move mode</param>
        /// <param name="dx">The change in x values.</param>
        /// <param name="dy">The change in y values.</param>
        void Move(MoveMode mode, double dx, double dy);
    }

    /// <summary>
    /// List of supported move modes.
    /// </summary>
    public enum MoveMode
    {
        /// <summary>
        /// The move mode is unknown.
        /// </summary>
        Unknown,
        
        /// <summary>
        /// Moving the center point.
        /// </summary>
        Center,

        /// <summary>
        /// Moving the edge of the radius from the inside.
        /// </summary>
        Radius,

        /// <summary>
        /// Moving the edge of the radius from the outside.
        /// </summary>
        OuterRadius,

        /// <summary>
        /// Moving the end point of a shape.
        /// </summary>
        End1,

        /// <summary>
        /// Suporting resize after rotating the shape.
        /// </summary>
        End2
    }
}
