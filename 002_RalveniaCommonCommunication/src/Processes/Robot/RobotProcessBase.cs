using Ralvenia.Common.Communication.Processes.Commands;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Processes.Robot
{
    /// <summary>
    /// Base class for robot process
    /// </summary>
    /// <typeparam name="T">Process settings type</typeparam>
    public abstract class RobotProcessBase<T> : Process<T>
        where T : ProcessSettings
    {
        /// <summary>
        /// The log service
        /// </summary>
        private readonly ILogService logService;

        /// <summary>
        /// Gets a value indicating whether is controller connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if is controller connected; otherwise, <c>false</c>.
        /// </value>
        public bool IsControllerConnected => RobotProcessDriver.IsActive;

        /// <summary>
        /// Gets the robot process driver.
        /// </summary>
        /// <value>
        /// The robot process driver.
        /// </value>
        protected IRobotProcessDriver RobotProcessDriver { get; private set; }

        /// <summary>
        /// Gets the enable robot command.
        /// </summary>
        /// <value>
        /// The enable robot command.
        /// </value>
        public EnableDisableRobotCommand EnableRobotCommand { get; private set; }

        /// <summary>
        /// Gets the disable robot command.
        /// </summary>
        /// <value>
        /// The disable robot command.
        /// </value>
        public EnableDisableRobotCommand DisableRobotCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RobotProcessBase{T}" /> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        /// <param name="robotProcessDriver">The robot process driver.</param>
        public RobotProcessBase(ILanguageService languageService, ILogService logService, IRobotProcessDriver robotProcessDriver)
            : base(languageService, logService)
        {
            // logService is kept because the commands are created later, in InitializeCommands,
            // and need it there.
            this.logService = logService;
            RobotProcessDriver = robotProcessDriver;
        }

        /// <summary>
        /// Initialize commands
        /// </summary>
        protected override void InitializeCommands()
        {
            // The enable and disable commands share one driver and differ only in the flag. Both
            // become unavailable when the controller is not active.
            EnableRobotCommand = new EnableDisableRobotCommand(logService, RobotProcessDriver, true);
            EnableRobotCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            DisableRobotCommand = new EnableDisableRobotCommand(logService, RobotProcessDriver, false);
            DisableRobotCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
            // Both robot commands exist before the base initialization runs.
            base.InitializeCommands();
        }
    }
}
