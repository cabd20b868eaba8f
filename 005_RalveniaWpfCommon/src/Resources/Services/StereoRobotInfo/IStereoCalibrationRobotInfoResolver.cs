using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Processes.Vision.Stereoscopic;

namespace Ralvenia.Wpf.Common.Resources.Services.StereoRobotInfo
{
    /// <summary>
    /// Defines a contract for resolving robot specific details for stereoscopic calibration.
    /// </summary>
    public interface IStereoCalibrationRobotInfoResolver
    {
        /// <summary>
        /// Gets the image of the robot used by the stereoscopic calibration process.
        /// </summary>
        /// <param name="cameraNumber">The camera number.</param>
        /// <returns>The image.</returns>
        string GetImage(int cameraNumber);

        /// <summary>
        /// Gets the setup details of the robot used by the stereoscopic calibration process.
        /// </summary>
        /// <param name="cameraNumber">The camera number.</param>
        /// <param name="details">The details of the robot.</param>
        /// <returns><see langword="true" /> if details are specified; otherwise, <see langword="false" />.</returns>
        bool GetSetupDetails(int cameraNumber, out string[] details);

        /// <summary>
        /// Gets the default cartesian picture position for robot.
        /// </summary>
        /// <param name="cameraNumber">The camera number.</param>
        /// <param name="picturePosition">The picture position.</param>
        /// <param name="picturePositionWithTool">The picture position with tool.</param>
        /// <returns><see langword="true" /> if picture position is returned; otherwise, <see langword="false" />.</returns>
        bool GetDefaultCartesianPicturePosition(int cameraNumber, out GplTransform picturePosition, out GplTransform picturePositionWithTool);

        /// <summary>
        /// Gets the default twist angle for robot.
        /// </summary>
        /// <param name="cameraNumber">The camera number.</param>
        /// <param name="direction">The direction.</param>
        /// <returns>The twist angle.</returns>
        int GetDefaultTwistAngle(int cameraNumber, StereoscopicCalibrationCameraDirection direction);
    }
}
