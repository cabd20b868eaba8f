/*
 * Defines controller status enumerations: the combined power and execution state, the power state
 * alone, trajectory generator states, robot models, parameter save operations and safety zone
 * kinds. Most members carry explicit numbers with gaps, so the integer values, not the declaration
 * order, fix each member.
 */
namespace Ralvenia.Common.Communication.Controllers
{
    public enum PowerAutoExecStates
    {
        /// <summary>
        /// NotConnected is -1, so default(PowerAutoExecStates) is SystemInitializing (0). Numbers
        /// 13, 14 and 17 to 19 have no member.
        /// </summary>
        NotConnected = -1,
        SystemInitializing = 0,
        FatalError = 1,
        Restarting = 2,
        TurningOffPower = 3,
        TurnedOffPowerFault = 4,
        PowerOffWithFault = 5,
        PowerOffWaitingForEableSwitchOff = 6,
        PowerOffWaitPowerSignalAssertion = 7,
        EnablingPowerStep1 = 8,
        EnablingPowerCommutating = 9,
        EnablingPowerStep2 = 10,
        AutoModeWaiting = 11,
        AutoModeRun = 12,
        HardEstop = 15,
        SafetyDiagnostics = 16,
        GPLReady = 20,
        GPLAttached = 21,
        DIOMotionBlocks = 22,
        AnalogVelocityMode = 23,
        AnalogTorqueMode = 24,
        MasterSlaveMode = 25,
        CANOpenCANNet = 26,
        CANOpenSerial = 27,
        RobotsHoming = 28,
        VirtualMCPJogMode = 29,
        ExternalTrajectoryMode = 30,
        HardwareMCPJogMode = 31,
    }

    public enum PowerStates
    {
        /// <summary>
        /// Members 0 to 12 carry the same numbers as in PowerAutoExecStates, so an integer cast of
        /// AutoModeRun (12) lands on AutoModeRun; casting HardEstop (15) gives an unnamed value.
        /// </summary>
        SystemInitializing = 0,
        FatalError = 1,
        Restartinig = 2,
        TurningOffPower = 3,
        TurnedOffPowerFault = 4,
        PowerOffWithFault = 5,
        PowerOffWaitingForEableSwitchOff = 6,
        PowerOffWaitPowerSignalAssertion = 7,
        EnablingPowerStep1 = 8,
        EnablingPowerCommutating = 9,
        EnablingPowerStep2 = 10,
        AutoModeWaiting = 11,
        AutoModeRun = 12
    }

    public enum TrajectoryGeneratorState
    {
        Halted = 0,
        Idle = 1,
        PositionControlAccelerating = 2,
        PositionControlConstantSpeed = 3,
        PositionControlTransition = 4,
        PositionControlDecelerating = 5,
        PositionControlBlending = 6,
        /// <summary>
        /// Number 7 is skipped, so a cast of 7 yields an unnamed value.
        /// </summary>
        PositionControlJointVelocityMode = 8,
        PositionControlMotorVelocityMode = 9,
        PositionControlJogMode = 10,
        PositionControlExternalTrajectoryMode = 11,
        PositionControlTrajectoryComplete = 12
    }

    public enum RobotModel
    {
        Unknown = 0,
        /// <summary>
        /// Model numbers are not consecutive; a cast of any other integer, such as 300, gives an
        /// unnamed value.
        /// </summary>
        RalveniaPlace100 = 200,
        SollaRa400 = 400,
        SollaRa300 = 800,
        SollaRaDirectDrive = 1000
    }

    public enum ParameterSaveOperation
    {
        /// <summary>
        /// Numbering starts at 1, so a zero or default value names no operation.
        /// </summary>
        WriteToDisk = 1,
        BackupWriteToDisk = 2,
        CopyToBackup = 3,
        CopyFromBackup = 4,
        WriteMotionBlocksData = 5,
        WriteRobotCalibrationData = 6,
        WriteUserData = 7,
    }

    public enum SafetyZoneType
    {
        Undefined = 0,
        /// <summary>
        /// Keep-out zones are 1 to 3 and stay-within zones 4 to 6, each in rectangular, cylinder,
        /// sphere order; speed-restricted zones are 7 and 8.
        /// </summary>
        RectangularKeepOut = 1,
        CylinderKeepOut = 2,
        SphereKeepOut = 3,
        RectangularStayWithin = 4,
        CylinderStayWithin = 5,
        SphereStayWithin = 6,
        RectangularZSpeedRestricted = 7,
        RectangularXYSpeedRestricted = 8
    }
}
