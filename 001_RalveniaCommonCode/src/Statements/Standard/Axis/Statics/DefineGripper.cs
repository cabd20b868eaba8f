using Ralvenia.Common.Code.Statements.Standard.Gripper;

namespace Ralvenia.Common.Code.Statements.Standard.Axis.Statics
{
    /// <summary>
    /// Argument identifiers of the define gripper statement, one member per argument of the same name.
    /// </summary>
    public static class DefineGripper
    {
        /// <summary>
        /// These are const values, so C# copies them into each assembly that uses them. Changing an
        /// argument identifier needs those assemblies rebuilt.
        /// </summary>
        public const string GripperType = DefineGripperStatement.Argument_GripperType;
        public const string OpenDwell = DefineGripperStatement.Argument_OpenDwell;
        public const string CloseDwell = DefineGripperStatement.Argument_CloseDwell;
        public const string OpenOutputSignal = DefineGripperStatement.Argument_OpenOutputSignal;
        public const string Timeout = DefineGripperStatement.Argument_Timeout;
        public const string ErrorCode = DefineGripperStatement.Argument_ErrorCode;
        public const string JointNumber = DefineGripperStatement.Argument_JointNumber;
        public const string OpenPosition = DefineGripperStatement.Argument_OpenPosition;
        public const string ClosePosition = DefineGripperStatement.Argument_ClosePosition;
        /// <summary>
        /// The member is named CloseForce, but it holds the ForceValue argument identifier.
        /// </summary>
        public const string CloseForce = DefineGripperStatement.Argument_ForceValue;
        public const string TorqueThreshold = DefineGripperStatement.Argument_TorqueThreshold;
        public const string MinimumSoftStopAdjustment = DefineGripperStatement.Argument_MinimumSoftStopAdjustment;
        public const string ForceErrorCode = DefineGripperStatement.Argument_ForceErrorCode;
    }
}
