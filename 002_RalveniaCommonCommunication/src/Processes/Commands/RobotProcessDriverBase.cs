/*
 * Abstract base for robot process drivers. It declares the activity flag, the two position reads
 * and the power switch that the controller driver and the virtual driver implement.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Commands
{
    public abstract class RobotProcessDriverBase : IRobotProcessDriver
    {
        #region Abstract Properties

        public abstract bool IsActive { get; }

        #endregion

        #region Abstract Methods

        public abstract bool GetPosition(out GplTransform position, out GplTransform toolTransform);
        public abstract bool GetPosition(out GplJointPosition position);
        public abstract void ChangePowerState(bool enable);

        #endregion
    }
}
