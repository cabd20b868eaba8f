using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    /// <summary>
    /// List of colors available for display.
    /// </summary>
    public enum TextMarkerBackgroundColor
    {
        /// <summary>
        /// Transparent.
        /// </summary>
        Transparent,

        /// <summary>
        /// Red.
        /// </summary>
        Red,

        /// <summary>
        /// White.
        /// </summary>
        White,

        /// <summary>
        /// Green.
        /// </summary>
        Green
    }
}
