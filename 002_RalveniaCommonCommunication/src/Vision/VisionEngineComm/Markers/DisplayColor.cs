using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.Markers
{
    /// <summary>
    /// List of colors available for display.
    /// </summary>
    public enum DisplayColor
    {
        /// <summary>
        /// Gold.
        /// </summary>
        Gold,
        
        /// <summary>
        /// Blue.
        /// </summary>
        Blue,

        /// <summary>
        /// Violet.
        /// </summary>
        Violet,

        /// <summary>
        /// Red.
        /// </summary>
        Red,

        /// <summary>
        /// Black.
        /// </summary>
        Black,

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
