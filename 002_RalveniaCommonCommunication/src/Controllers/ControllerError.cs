namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Error codes reported by the controller (negative status codes) and by the kinematics
    /// that mirror it. Each name has a language key for its message.
    /// </summary>
    public enum ControllerError
    {
        NoError = 0,
        InvalidKinematics = -1000,
        JointOutOfRange = -1012,
        NOT_IN_RANGE = -1013,
        INV_DISP_LOC = -1014,
        /// <summary>A Cartesian position rejected because it lies outside the robot's work space.</summary>
        CartRejectOutOfWork = -1016,
        GplTransformInitializationFailed = -1020,
        CannotWriteValueWhenPowerOn = -1030,
    }
}
