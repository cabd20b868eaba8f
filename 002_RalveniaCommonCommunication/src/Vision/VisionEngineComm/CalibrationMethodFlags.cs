using System;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// The calibration methods the connected vision server offers, as reported when connecting.
    /// </summary>
    [Flags]
    public enum CalibrationMethodFlags
    {
        /// <summary>
        /// No calibration method, as while not connected.
        /// </summary>
        None = 0,

        /// <summary>
        /// Calibration of a camera mounted on the robot's arm.
        /// </summary>
        ArmCamera = 1,

        /// <summary>
        /// Calibration of a camera fixed above the robot.
        /// </summary>
        FixedCamera = 2,

        /// <summary>
        /// Calibration from a grid of corners, which the upward camera calibration needs.
        /// </summary>
        CornerGrid = 4
    }
}
