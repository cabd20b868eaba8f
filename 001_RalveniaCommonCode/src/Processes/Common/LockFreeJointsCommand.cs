using System.Threading;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.Common
{
    /// <summary>
    /// Lock free joints command used by the ApplicationSampleProcessGenerator
    /// </summary>
    public class LockFreeJointsCommand : BackgroundCommandBase
    {
        private readonly JogControlManager jogControlManager;
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;
        private readonly bool isFree;

        /// <summary>
        /// Lock free joints command constructor
        /// </summary>
        /// <param name="logService">Log service</param>
        /// <param name="jogControlManager">Jog control manager</param>
        /// <param name="controllerHelper">Controller helper</param>
        /// <param name="robotNumber">Robot number</param>
        /// <param name="isFree">Is free</param>
        public LockFreeJointsCommand(ILogService logService, JogControlManager jogControlManager, ControllerHelper controllerHelper, int robotNumber, bool isFree) : base(logService)
        {
            this.jogControlManager = jogControlManager;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
            this.isFree = isFree;
        }

        /// <summary>
        /// Returns if the command can execute
        /// </summary>
        /// <returns>True if it is valid, else false</returns>
        protected override bool OnCanExecute()
        {
            if (!controllerHelper.IsActive)
                return false;

            // Locking requires the controller to hold control, and freeing requires the computer
            // to hold control, so each command is enabled only in the state it changes.
            if (!isFree)
                return jogControlManager.PowerStatus == PowerAutoExecStates.GPLReady;
            
            return jogControlManager.PowerStatus == PowerAutoExecStates.VirtualMCPJogMode;
        }

        /// <summary>
        /// Executes the lock free joints command depending on if it is free or not
        /// </summary>
        protected override void OnExecute()
        {
            // Robot numbers are one-based while the jog manager index is zero-based, so robot 1
            // selects index 0.
            jogControlManager.SelectedRobotIndex = robotNumber - 1;

            if (isFree)
            {
                jogControlManager.SetFreeMode();

                // Waits until the free mode has started to jog 
                Wait(() => jogControlManager.ActiveJogMode == JogMode.Free, 10000);

                // Starting a jog on axis 0 in free mode keeps the joints released, and this
                // command does not stop that jog.
                jogControlManager.SelectedAxisIndex = 0;
                jogControlManager.JogStart_PositiveDirection();
            }
            else
            {
                // Giving control back to the computer ends free mode, which locks the joints
                // again.
                jogControlManager.SetComputerControl();
            }
        }
    }
}
