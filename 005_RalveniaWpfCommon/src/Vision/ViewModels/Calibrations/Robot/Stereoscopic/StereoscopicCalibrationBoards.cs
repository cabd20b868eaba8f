/*
 * Defines four numbered calibration board options for stereoscopic calibration.
 */
namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Stereoscopic {
    internal enum StereoscopicCalibrationBoards {
        /// <summary>
        /// Zero is the enum default, so an unset value reads as Custom.
        /// </summary>
        Custom = 0,
        Board_11x17_large_squares = 1,
        Board_11x17_small_squares = 2,
        Board_8p5x11 = 3,
    }
}
