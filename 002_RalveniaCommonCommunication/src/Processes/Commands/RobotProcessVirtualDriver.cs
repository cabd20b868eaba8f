/*
 * Driver backed by a robot descriptor context instead of a controller. It always reports itself
 * active and serves positions from that context.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Commands
{
    public class RobotProcessVirtualDriver : RobotProcessDriverBase
    {
        #region Fields

        private readonly IRobotDescriptorContext robotDescriptorContext;

        #endregion

        #region Properties

        public override bool IsActive
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Constructor

        public RobotProcessVirtualDriver(IRobotDescriptorContext robotDescriptorContext)
        {
            this.robotDescriptorContext = robotDescriptorContext;
        }

        #endregion

        #region Interface Implementation

        public override bool GetPosition(out GplTransform position, out GplTransform toolTransform)
        {
            // The tool transform is taken from the context before the position read, so it is
            // filled in even when the method returns false.
            toolTransform = this.robotDescriptorContext.ToolTransformation;

            return this.robotDescriptorContext.GetCurrentCartesianPosition(out position);
        }

        public override bool GetPosition(out GplJointPosition position)
        {
            // Always returns true; the result is a new GplJointPosition built from the context's
            // RobotPosition.
            position = new GplJointPosition(this.robotDescriptorContext.RobotPosition);

            return true;
        }

        /// <summary>
        /// Power changes have no effect on this driver.
        /// </summary>
        public override void ChangePowerState(bool enable)
        {
        }

        #endregion
    }
}
