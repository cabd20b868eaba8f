using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Robot
{
    /// <summary>
    /// Enable disable command
    /// </summary>
    public class EnableDisableRobotCommand : BackgroundCommandBase
    {
        /// <summary>
        /// The robot process driver
        /// </summary>
        private readonly IRobotProcessDriver robotProcessDriver;

        /// <summary>
        /// Is the command used for enabling or disabling the robot
        /// </summary>
        private readonly bool enable;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnableDisableRobotCommand"/> class.
        /// </summary>
        /// <param name="logService">The log.</param>
        /// <param name="robotProcessDriver">The robot process driver.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        public EnableDisableRobotCommand(ILogService logService, IRobotProcessDriver robotProcessDriver, bool enable)
            : base(logService)
        {
            this.robotProcessDriver = robotProcessDriver;
            this.enable = enable;
        }

        /// <summary>
        /// Gets a value indicating whether this instance can execute.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance can execute; otherwise, <c>false</c>.
        /// </returns>
        protected override bool OnCanExecute()
        {
            // Power can be switched only while the driver reports an active controller connection.
            return robotProcessDriver.IsActive;
        }

        /// <summary>
        /// Performs the operation.
        /// </summary>
        protected override void OnExecute()
        {
            // The same command class handles both directions. The enable flag is fixed when the
            // command is constructed.
            robotProcessDriver.ChangePowerState(enable);
        }
    }
}
