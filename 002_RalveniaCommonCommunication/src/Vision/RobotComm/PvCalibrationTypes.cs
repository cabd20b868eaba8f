namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    /// <summary>
    /// Types of positionable vision calibration support.
    /// </summary>
    public enum PvCalibrationTypes
    {
        /// <summary>
        /// Standard camera only calibration.
        /// </summary>
        CameraOnly,

        /// <summary>
        /// The camera is above the robot.
        /// </summary>
        CameraAboveRobot,

        /// <summary>
        /// The camera is mounted on the robot.
        /// </summary>
        CameraOnRobot,

        /// <summary>
        /// The camera is upstream from the robot.
        /// </summary>
        CameraUpstream,

        /// <summary>
        /// The camera is adjusted manually in coordination with the robot.
        /// </summary>
        CameraManual,

        /// <summary>
        /// The camera is mounted upward on a robot.
        /// </summary>
        CameraUpward,

        /// <summary>
        /// The arm is mounted using standard calibration and stereoscopic calibration.
        /// </summary>
        StereoscopicArm,

        /// <summary>
        /// The robot locates the target with the camera.
        /// </summary>
        RoboticLocate,

        /// <summary>
        /// The offset of a taught location is calibrated.
        /// </summary>
        TeachOffset,

        /// <summary>
        /// The camera is mounted on the robot's arm; the same calibration as CameraOnRobot.
        /// </summary>
        ArmCamera = CameraOnRobot,

        /// <summary>
        /// The camera is fixed above the robot; the same calibration as CameraAboveRobot.
        /// </summary>
        FixedCamera = CameraAboveRobot
    }
}
