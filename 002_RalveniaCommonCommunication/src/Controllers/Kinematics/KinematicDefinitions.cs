namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    /// <summary>Positions of the dimensional constants in <see cref="RobotDescriptor.KinematicConstants"/>.</summary>
    public static class KinematicConstantIndex
    {
        /// <summary>Height of the first link above the base (mm).</summary>
        public const int Y0C = 0;
        /// <summary>Length of the inner link (mm).</summary>
        public const int Y1C = 1;
        /// <summary>Length of the outer link (mm).</summary>
        public const int Y2C = 2;
        /// <summary>Height added by an outer link option (mm).</summary>
        public const int CNumric = 3;
        /// <summary>Angle of the gripper axis to the wrist (degrees); 0 when the head has no fixed angle.</summary>
        public const int CGPara = 4;
    }

    /// <summary>Arm configuration bits used by the solvers (same bits as the solvers' JT_CFG flags).</summary>
    public static class JointConfiguration
    {
        public const int Right = 1;
        public const int Left = 2;
    }

    /// <summary>Results of the kinematic solvers: 0 for success, negative for an error.</summary>
    public static class KinematicErrors
    {
        public const int NoError = 0;
    }

    /// <summary>Kinematic error codes of the solvers; negative values mean the position has no valid solution.</summary>
    public static class ErrorDefines
    {
        public const int None = KinematicErrors.NoError;
        /// <summary>The position lies on or beyond a singular arm configuration.</summary>
        public const int errRobKinGHSingularity = -1040;
        /// <summary>The position is too close to the inner singular configuration.</summary>
        public const int errRobKinGHSingularity2 = -1041;
        /// <summary>The wrist rotation cannot reach the requested angle.</summary>
        public const int errRobKinGHSBadAng4Rot = -1042;
        /// <summary>A joint of the solution lies outside its soft limits.</summary>
        public const int errRobKinGHSJointLimits = -1012;
    }
}
