using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.Common
{
    /// <summary>
    /// Record servo position command used by the ApplicationSampleProcessGenerator
    /// </summary>
    public class RecordServoPositionCommand : BackgroundCommandBase
    {
        private readonly IRobotProcessDriver robotProcessDriver;
        private readonly GripperProperties gripperProperties;
        private readonly bool isOpenPosition;

        /// <summary>
        /// Record the servo position command constructor
        /// </summary>
        /// <param name="logService">Log service</param>
        /// <param name="robotProcessDriver">Robot process driver</param>
        /// <param name="gripperProperties">Gripper properties</param>
        /// <param name="isOpenPosition">Is open position</param>
        public RecordServoPositionCommand(ILogService logService, IRobotProcessDriver robotProcessDriver, GripperProperties gripperProperties, bool isOpenPosition) : base(logService)
        {
            this.robotProcessDriver = robotProcessDriver;
            this.gripperProperties = gripperProperties;
            this.isOpenPosition = isOpenPosition;
        }

        /// <summary>
        /// Returns if the record servo position command can execute
        /// </summary>
        /// <returns>True if it can be executed, else false</returns>
        protected override bool OnCanExecute()
        {
            return robotProcessDriver.IsActive;
        }

        /// <summary>
        /// Gets the robot position from controller to update the open/close servo positions
        /// </summary>
        protected override void OnExecute()
        {
            // If the position cannot be read, neither stored servo position is changed.
            if (robotProcessDriver.GetPosition(out GplJointPosition position))
            {
                // Axis
                var axis = gripperProperties.JointNumber;

                // UR1/UR2 does not support Servo gripper
                if (axis == -1)
                    axis = 4;

                // An axis outside the joint array records 0.0 instead of throwing, for example
                // axis 6 on a four-joint position stores 0.0.
                var positionOfAxis = axis >= 0 && axis < position.Length ? position[axis] : 0.0;

                // Only the position matching this command's direction is overwritten, and the
                // other one keeps its previous value.
                if (isOpenPosition)
                    gripperProperties.ServoOpenPosition = positionOfAxis;
                else
                    gripperProperties.ServoClosePosition = positionOfAxis;
            }
        }
    }
}
