/*
 * Lists PV communication result codes: Success is 0 and every error is negative, from -4003 to
 * -4098, with gaps such as -4004 and -4008 to -4010 left unassigned.
 */
namespace Ralvenia.Common.Communication.Protocols.PVComm
{
    public enum ErrorCodes
    {
        Success = 0,
        //VisionTool errors
        DuplicateModelName = -4003,
        ObjectFinder_VaryingResolutions = -4005,
        ObjectFinder_InvalidTrainingImage = -4006,
        Acquisition_AutoSet_NoFiducial = -4007,
        //Various errors
        MessageException = -4011,
        UnknownProcessName = -4012,
        UnknownTool = -4013,
        IndexOutOfRange = -4014,
        Failed = -4015,
        InvalidArguments = -4016,
        PropertyNotFound = -4017,
        AcquireFailed = -4019,
        InvalidProjectName = -4021,
        LoadProjectNotSaved = -4023,
        VISION_TOOL_NO_RESULTS = -4024,
        NoProjectLoaded = -4027,
        ProjectAlreadyExists = -4028,
        DuplicateToolName = -4029,
        InvalidToolName = -4030,
        /// <summary>
        /// Codes -4090 to -4093 cover an unknown command, an unknown error, the license and the
        /// camera configuration.
        /// </summary>
        UnknownCommand = -4090,
        UnknownError = -4091,
        InvalidLicense = -4092,
        InvalidCameraConfiguration = -4093,
        /// <summary>
        /// The CannotSolve codes skip -4095, so they run -4094, -4096, -4097 and -4098.
        /// </summary>
        CannotSolve_UnderDetermined = -4094,
        CannotSolve_NoData = -4096,
        CannotSolve_UnequalDataSets = -4097,
        CannotSolve_DataSetNotConsistent = -4098,
    }
}
