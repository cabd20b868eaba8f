namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Kinematic arrangement of a robot's axes, named by its joint chain (P prismatic, R rotary).
    /// The kinematic service picks its solver by this value.
    /// </summary>
    public enum KinematicModel
    {
        Unknown = 0,
        PRRR = 1,
        RPRR = 2,
        RP4R = 3,
        RPR = 4,
        RPRNE = 5,
        PRSRR = 6,
    }

    /// <summary>
    /// Encoder fitted to a joint motor; stored per axis in <see cref="RobotDescriptor.EncoderTypes"/>.
    /// </summary>
    public enum EncoderType
    {
        None = 0,
        TamagawaReducedWiringIncrementalWithStartupHallSignals = 1,
        Tamagawa17_33BitAbsoluteEncoder = 2,
        Tamagawa23_39BitSerialAbsoluteEncoder = 3,
        BiSS_C_NBitEncoder = 4,
    }

    /// <summary>
    /// Jog mode of the controller, as read and written through the jog mode parameter.
    /// </summary>
    public enum JogMode
    {
        Unknown = -1,
        Idle = 0,
        Free = 1,
        Joint = 2,
        World = 3,
        Tool = 4,
    }
}
