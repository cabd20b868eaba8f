namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// Modes in which markers are shown on a remote camera.
    /// </summary>
    public enum RemoteCameraMarkerMode
    {
        /// <summary>
        /// Markers are shown for editing a tool.
        /// </summary>
        ToolEdit,

        /// <summary>
        /// Markers are shown for configuration.
        /// </summary>
        Configuration,

        /// <summary>
        /// Markers shown in every mode.
        /// </summary>
        Permanent,

        /// <summary>
        /// Markers of an object finder template.
        /// </summary>
        OBJECTFINDER,

        /// <summary>
        /// Markers shown for both encoded and unencoded targets.
        /// </summary>
        EncodedAndUnEncoded
    }
}
