namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Identifiers of the controller's parameter database entries, sent as the DataID of a
    /// DataIdGet/DataIdPut exchange. Names are Section_Parameter, grouped by section, a hundred
    /// per section; the numbers are also stored in data log configurations.
    /// </summary>
    public enum ParameterDatabase
    {
        /// <summary>No parameter selected.</summary>
        None = 0,
        /// <summary>A value produced by the data logger itself rather than read from a parameter.</summary>
        Internal = 1,

        // System and robot configuration
        System_ControllerName = 100,
        System_SoftwareVersion = 101,
        System_NumberOfRobots = 102,
        System_ParameterDatabaseSave = 103,
        Robot_RobotName = 110,
        Robot_RobotModel = 111,
        Robot_RobotModelExtraInfo = 112,
        Robot_KinematicModel = 113,
        Robot_KinematicConstants = 114,
        Robot_OptionFlags = 115,
        Robot_AxisMask = 116,
        Robot_JointSoftMinLimits = 117,
        Robot_JointSoftMaxLimits = 118,
        Robot_EncoderTypes = 119,
        Robot_JointMaxSpeeds = 120,
        Robot_JointMaxAccelerations = 121,
        Robot_CartesianMaxSpeeds = 122,
        Robot_CartesianMaxAccelerations = 123,
        Robot_CoupleAccelerationDecelerationToSpeed = 124,

        // Operation modes
        OperationModes_PowerEnable = 200,
        OperationModes_PowerState = 201,
        OperationModes_PowerAutoExecuteState = 202,
        OperationModes_AutomaticExecutionMode = 203,
        OperationModes_ActualAutomaticExecutionMode = 204,
        OperationModes_AutoStartAutoExecuteMode = 205,
        OperationModes_AutoStartAGPLProject = 206,
        OperationModes_AutoStartGPLProjectFile = 207,
        OperationModes_AutoHomeAtStartup = 208,
        OperationModes_AutomaticPowerOn = 209,
        OperationModes_JogModeEnable = 210,
        OperationModes_PerformHoming = 211,

        // Serial communications
        SerialCommunications_Com1_BaudRate = 300,
        SerialCommunications_Com1_BitsPerCharacter = 301,
        SerialCommunications_Com1_StopBits = 302,
        SerialCommunications_Com1_Parity = 303,
        SerialCommunications_Com1_HardwareFlowControl = 304,

        // Network settings
        NetworkSettings_LocalIPAddress = 400,
        NetworkSettings_IPSubnetMask = 401,
        NetworkSettings_IPGatewayAddress = 402,
        NetworkSettings_WebStartApplicationPage = 403,
        NetworkSettings_EthernetStatistics = 404,
        NetworkSettings_VisionServerIPAddress = 405,

        // Digital and analog IO, jogging through IO
        DigitalIO_GenDIOInputs = 500,
        DigitalIO_GenDIOOutputs = 501,
        DigitalIO_SoftDIOSignals = 502,
        DigitalIO_GenAIOInputs = 503,
        DigitalIO_GenAIOOutputs = 504,
        DigitalIO_ForceDIOOnOrOff = 505,
        DigitalIO_SystemWideTestSpeedInPercent = 506,
        DigitalIO_JogMode = 507,
        DigitalIO_JogRobot = 508,
        DigitalIO_JogAxis = 509,
        DigitalIO_JogSpeedInPercent = 510,
        DigitalIO_JogHeartbeat = 511,
        DigitalIO_JogErrorStatus = 512,

        // Dynamics
        Dynamic_OneHundredPercentJointSpeed = 600,
        Dynamic_OneHundredPercentCartesianSpeed = 601,
        Dynamic_CertifigedSafetyZoneMaximum_Z_XY_Speed = 602,
        Dynamic_SafetyZoneConfiguration = 603,

        // Homing and jogging
        HomingAndJogging_RobotHomed = 1200,
        HomingAndJogging_JogTickJointStepAsPercent = 1201,
        HomingAndJogging_JogTickWorldToolStepAsPercent = 1202,
        HomingAndJogging_ActualJointAnglesInDegOrMm = 1203,
        HomingAndJogging_ActualCartesianPositionInMmAndDeg = 1204,
        HomingAndJogging_CurrentTool = 1205,
        HomingAndJogging_TorqueControlJointMask = 1206,
        HomingAndJogging_TrajectoryGeneratorState = 1207,

        // Amplifiers and servo boards
        AmplifierBaseline_RMSRatedMotorTorque = 800,
        AmplifierBaseline_BrakePulseTimeConfiguration = 801,
        Amplifier_DutyCycle = 802,
        ServoBoardDynamic_ServoModuleReadiness = 803,
        Amplifier_ForceSensorSupported = 804,
        Amplifier_ForceVectors = 805,

        // Debugging and tracing
        DebugAndTrace_BreakOnExceptionCodes = 900,

        // Data logger
        DataLogger_DataLoggerEnable = 1000,
        DataLogger_DataLoggerInfo = 1001,
        DataLogger_DataLoggerIntervalInSec = 1002,
        DataLogger_DataLoggerMaxTimeInSec = 1003,
        DataLogger_DataLoggerTrigger1 = 1004,
        DataLogger_DataLoggerTriggerConstant1 = 1005,
        DataLogger_DataLoggerCommentText = 1006,
        DataLogger_DataLoggerLoadCommand = 1007,

        // Operator dialog shown by a running program
        Dialog_Configuration = 1100,
        Dialog_Response = 1101,
    }
}
