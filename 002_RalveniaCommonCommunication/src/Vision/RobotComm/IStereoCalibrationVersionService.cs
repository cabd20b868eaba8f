namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    /// <summary>
    /// Supports changing version numbers on stereo calibration files.
    /// </summary>
    public interface IStereoCalibrationVersionService
    {
        /// <summary>
        /// An array of the supported versions since the last major release of Ralvenia.
        /// </summary>
        int[] SupportedVersions { get; }

        /// <summary>
        /// Tries to get the version number of a file.
        /// </summary>
        /// <param name="calibrationFile">The calibration file to check.</param>
        /// <param name="versionNumber">The version number returned.</param>
        /// <returns>True if the version number of this calibration file can be read.</returns>
        bool TryGetVersion(string calibrationFile, out int versionNumber);

        /// <summary>
        /// Tries to change the version number on a file.
        /// </summary>
        /// <param name="calibrationFile">The calibration file.</param>
        /// <param name="desiredVersion">The desired version number.</param>
        /// <returns>
        /// True if the change was successful. False, if the version cannot be changed.
        /// </returns>
        bool ChangeVersion(string calibrationFile, int desiredVersion);
    }
}
