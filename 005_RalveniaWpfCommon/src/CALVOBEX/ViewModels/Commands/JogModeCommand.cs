/*
 * Switches the robot's jog mode to the one fixed at construction, so each jog mode gets its own
 * command instance. OnCanExecute maps that mode to the matching CanXxxMode flag of the jog control
 * manager and also blocks while the work source is running. OnExecute maps the same mode to the
 * matching setter. Idle is reached by handing control back to the computer.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class JogModeCommand : CommandBase
    {
        /// <summary>
        /// Chosen once in the constructor and never changed, so both switches below always take the
        /// same branch for a given instance.
        /// </summary>
        private readonly JogMode mode;
        private readonly JogControlManager jogControlManager;

        private readonly IWorkingSource workingSource;

        public JogModeCommand(JogMode mode, JogControlManager jogControlManager, IWorkingSource workingSource)
        {
            this.mode = mode;
            this.jogControlManager = jogControlManager;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            // Starts as true, so a JogMode value without a case below is gated only by the running
            // check.
            var canJog = true;

            switch (mode)
            {
                case JogMode.Idle: canJog = jogControlManager.CanIdleMode; break;
                case JogMode.Free: canJog = jogControlManager.CanFreeMode; break;
                case JogMode.World: canJog = jogControlManager.CanWorldMode; break;
                case JogMode.Tool: canJog = jogControlManager.CanToolMode; break;
                case JogMode.Joint: canJog = jogControlManager.CanJointMode; break;
            }

            // Both conditions must hold; for example, CanWorldMode true while work is running
            // still yields false.
            return (workingSource.IsRunning == false) && canJog;
        }

        protected override void OnExecute()
        {
            switch (mode)
            {
                case JogMode.Idle:
                    // There is no dedicated idle setter; entering idle means returning control to
                    // the computer.
                    jogControlManager.SetComputerControl();
                    break;
                case JogMode.Free:
                    jogControlManager.SetFreeMode();
                    break;
                case JogMode.World:
                    jogControlManager.SetWorldMode();
                    break;
                case JogMode.Tool:
                    jogControlManager.SetToolMode();
                    break;
                case JogMode.Joint:
                    jogControlManager.SetJointMode();
                    break;
                // Any other mode value does nothing, although OnCanExecute may have allowed it.
                default:
                    break;
            }
        }
    }
}
