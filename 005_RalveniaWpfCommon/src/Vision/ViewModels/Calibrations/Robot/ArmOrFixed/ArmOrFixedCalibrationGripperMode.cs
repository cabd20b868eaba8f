namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.ArmOrFixed
{
    /// <summary>
    /// How the robot holds the calibration target during an arm or fixed camera calibration.
    /// </summary>
    internal enum ArmOrFixedCalibrationGripperMode
    {
        /// <summary>
        /// A pointer on the robot is aligned with the target by hand at each point; the gripper is
        /// never operated.
        /// </summary>
        Pointer,

        /// <summary>
        /// A vacuum gripper switched by a digital output picks and releases the target.
        /// </summary>
        DigitalIO,

        /// <summary>
        /// A servo gripper on the fifth axis opens and closes on the target.
        /// </summary>
        ServoGripper
    }
}
