/*
 * Background command that reads the robot's Cartesian position and tool transform from a driver
 * and passes them, with a caller-chosen index, to a handler.
 */
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Processes.Commands
{
    public class ReadRobotPositionCommand : BackgroundCommandBase
    {
        #region Fields

        private readonly IRobotProcessDriver driver;
        private readonly int index;
        private readonly Action<int, GplTransform, GplTransform> handler;

        #endregion

        #region Constructor

        public ReadRobotPositionCommand(ILogService logService, IRobotProcessDriver driver, int index, Action<int, GplTransform, GplTransform> handler)
            : base(logService)
        {
            this.driver = driver;
            this.index = index;
            this.handler = handler;
        }

        #endregion

        #region Implementation

        protected override bool OnCanExecute()
        {
            // The command can run only while the driver reports itself active.
            return this.driver.IsActive;
        }

        protected override void OnExecute()
        {
            GplTransform position, toolTransform;
            bool success = this.driver.GetPosition(out position, out toolTransform);

            if (success)
            {
                // Arguments go in the order index, tool transform, position. When the read fails
                // the handler is not called at all, so callers get no signal of the failure.
                this.handler.Invoke(this.index, toolTransform, position);
            }
        }

        #endregion
    }
}
