/*
 * Defines trajectory motion types, S-curve phases, trajectory states and generator result codes.
 */
namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    public enum TrajectoryMotionType 
    { 
        JointInterpolated, 
        CartesianInterpolated,
        /// <summary>
        /// Joint is an alias for JointInterpolated (0); with two names on one value, ToString may
        /// print either name.
        /// </summary>
        Joint = JointInterpolated
    }

    public enum SCurvePhases
    {
        Acceleration_Up,
        Acceleration_Max,
        Acceleration_Down,
        Acceleration_Square,
        Velocity_Constant,
        Deceleration_UP,
        Deceleration_MX,
        Deceleration_DN,
        Deceleration_SQ,
        NonStandard,
        Done,
        /// <summary>
        /// The linear names alias Acceleration_Square (3) and Deceleration_SQ (8), so Done stays
        /// 10.
        /// </summary>
        Acceleration_Linear = Acceleration_Square,
        Deceleration_Linear = Deceleration_SQ
    };

    public enum TrajectoryStates
    {
        /// <summary>
        /// Numbering starts at 1, so default(TrajectoryStates) is an unnamed 0.
        /// </summary>
        Idle = 1,
        Acceleration = 2,
        ConstantVelocity = 3,
        Deceleration = 4,
        Transition = 5
    }
    public enum TrajectoryGeneratorStatus
    {
        Success,
        InvalidKinematicModel,
        PointNotInRange,
        InvalidConfiguration,
        AmbiguousStartingConfiguration,
        UnableToCalculateInterpolationFactors,
        TooFewLocationsToCalculateTrajectory,
        /// <summary>The destination is in range but no trajectory reaches it.</summary>
        NoSolution
    }
}
