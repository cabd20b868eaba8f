/*
 * Driver that serves position reads from a live controller, passing the robot number to each
 * DataLoggingInfo call, and forwards power changes to OperationInfo.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Commands
{
    public class RobotProcessControllerDriver : RobotProcessDriverBase
    {
        #region Fields

        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;

        #endregion

        #region Properties

        public override bool IsActive
        {
            get
            {
                return this.controllerHelper.IsActive;
            }
        }

        #endregion

        #region Constructor

        public RobotProcessControllerDriver(ControllerHelper controllerHelper, int robotNumber)
        {
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
        }

        #endregion

        #region Interface Implementation

        public override bool GetPosition(out GplTransform position, out GplTransform toolTransform)
        {
            // Both outputs are cleared first, so an early failure return leaves toolTransform
            // null.
            position = null;
            toolTransform = null;

            bool success = this.controllerHelper.DataLoggingInfo.GetCartesianPosition(this.robotNumber, out position);
            if (!success)
                return false;

            // This read runs only after the Cartesian read succeeded. A false from either read
            // returns false, and if this second read fails, position still holds the value from
            // the first.
            success = this.controllerHelper.DataLoggingInfo.GetToolTransformation(this.robotNumber, out toolTransform);
            if (!success)
                return false;

            return true;
        }

        public override bool GetPosition(out GplJointPosition position)
        {
            position = null;

            bool success = this.controllerHelper.DataLoggingInfo.GetJointPosition(this.robotNumber, out position);

            if (!success)
                return false;

            return true;
        }

        public override void ChangePowerState(bool enable)
        {
            // Power state is set through OperationInfo without passing robotNumber.
            this.controllerHelper.OperationInfo.SetPowerState(enable);
        }

        #endregion
    }
}
