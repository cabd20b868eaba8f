/*
 * Defines stereoscopic calibration move modes, camera directions and calibration boards.
 */
namespace Ralvenia.Common.Communication.Processes.Vision.Stereoscopic
{
    public enum StereoscopicCalibrationModes
    {
        SingleMove,
        DoubleMove
    }

    public enum StereoscopicCalibrationCameraDirection
    {
        /// <summary>
        /// The direction values are +1 and -1, so each one works as a sign.
        /// </summary>
        Forward = 1,
        Backward = -1
    }

    public enum StereoscopicCalibrationBoards
    {
        Custom,
        Board_11x17_large_squares,
        Board_11x17_small_squares,
        Board_8p5x11
    }
}
