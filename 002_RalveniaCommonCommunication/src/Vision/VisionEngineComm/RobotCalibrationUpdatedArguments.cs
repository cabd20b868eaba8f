namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// Result of a robot to camera calibration computed by the vision server: whether it
    /// succeeded, the camera's offset from the robot and the fit errors.
    /// </summary>
    public class RobotCalibrationUpdatedArguments
    {
        public bool IsCalibrated { get; private set; }
        public double XOffset { get; private set; }
        public double YOffset { get; private set; }
        public double ZOffset { get; private set; }
        public double RollOffset { get; private set; }
        public double RMS { get; private set; }
        public double MaxError { get; private set; }

        public RobotCalibrationUpdatedArguments(bool isCalibrated, double xOffset, double yOffset, double zOffset, double rollOffset, double rms, double maxError)
        {
            this.IsCalibrated = isCalibrated;
            this.XOffset = xOffset;
            this.YOffset = yOffset;
            this.ZOffset = zOffset;
            this.RollOffset = rollOffset;
            this.RMS = rms;
            this.MaxError = maxError;
        }
    }
}
