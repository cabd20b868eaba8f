/*
 * Combines a controller-backed and a virtual robot-process driver behind one
 * RobotProcessDriverBase, and sends every position query and power change to whichever one is
 * active at the moment of the call. The choice is made again on each access of ActiveDriver, so a
 * controller driver that becomes active or inactive takes effect on the next call without rewiring
 * anything.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Processes.Commands;

namespace Ralvenia.Wpf.Common.Resources.Services.Drivers
{
    /// <summary>
    /// Concrete implementation of the Robot Process driver.
    /// </summary>
    public class CalvobexRobotProcessDriver : RobotProcessDriverBase
    {
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IRobotProcessDriver onlineDriver;
        private readonly IRobotProcessDriver offlineDriver;

        #region Private Properties
        /// <summary>
        /// Prefers the controller driver and falls back to the virtual one whenever the controller
        /// driver reports IsActive false; the result is never cached.
        /// </summary>
        IRobotProcessDriver ActiveDriver
        {
            get
            {
                if (!onlineDriver.IsActive)
                    return offlineDriver;
                return onlineDriver;
            }
        }
        #endregion
        #region RobotProcessDriverBase Members
        /// <summary>
        /// Always true, since ActiveDriver always yields one of the two inner drivers to take the
        /// call.
        /// </summary>
        public override bool IsActive
        {
            get { return true; }
        }

        public CalvobexRobotProcessDriver(
            ILanguageService languageService,
            IRobotDescriptorContext robotDescriptorContext,
            ControllerHelper controller,
            int robotNumber)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            // The controller driver is bound to this robotNumber once, at construction, while the
            // virtual driver gets only the descriptor context.
            this.onlineDriver = new RobotProcessControllerDriver(controller, robotNumber);
            this.offlineDriver = new RobotProcessVirtualDriver(robotDescriptorContext);
        }

        public override bool GetPosition(out GplTransform position, out GplTransform toolTransform)
        {
            return ActiveDriver.GetPosition(out position, out toolTransform);
        }

        public override bool GetPosition(out GplJointPosition position)
        {
            return ActiveDriver.GetPosition(out position);
        }

        public override void ChangePowerState(bool enable)
        {
            ActiveDriver.ChangePowerState(enable);
        }
        #endregion
    }
}
