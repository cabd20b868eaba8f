using System;
using System.Threading;
using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Processes.Common
{
    /// <summary>
    /// Move servo position command used by the ApplicationSampleProcessGenerator
    /// </summary>
    public class MoveServoPositionCommand : BackgroundCommandBase
    {
        private readonly JogControlManager jogControlManager;
        private readonly JogToManager jogToManager;
        private readonly ControllerHelper controllerHelper;
        private readonly GripperProperties gripperProperties;
        private readonly int robotNumber;
        private readonly bool isOpenPosition;

        /// <summary>
        /// Move servo position command constructor
        /// </summary>
        /// <param name="logService">Log service</param>
        /// <param name="jogControlManager">Jog control manager</param>
        /// <param name="jogToManager">Jog to manager</param>
        /// <param name="controllerHelper">Controller helper</param>
        /// <param name="gripperProperties">Gripper properties</param>
        /// <param name="robotNumber">Robot number</param>
        /// <param name="isOpenPosition">Is opened position</param>
        public MoveServoPositionCommand(ILogService logService, JogControlManager jogControlManager, JogToManager jogToManager, ControllerHelper controllerHelper, GripperProperties gripperProperties, int robotNumber, bool isOpenPosition) : base(logService)
        {
            this.jogControlManager = jogControlManager;
            this.jogToManager = jogToManager;
            this.controllerHelper = controllerHelper;
            this.gripperProperties = gripperProperties;

            this.robotNumber = robotNumber;
            this.isOpenPosition = isOpenPosition;
        }

        /// <summary>
        /// Returns if the move servo position command can execute
        /// </summary>
        /// <returns>True if it can be executed, else false</returns>
        protected override bool OnCanExecute()
        {
            // A background move already running would conflict with a new jog destination, so
            // execution is refused while one is active.
            return controllerHelper.IsActive && !jogToManager.IsBackgroundExecuting &&
                   jogControlManager.PowerStatus == PowerAutoExecStates.VirtualMCPJogMode;
        }

        /// <summary>
        /// Executes the move servo position command depending on the gripper properties
        /// </summary>
        protected override void OnExecute()
        {
            // Any other gripper configuration makes this command do nothing.
            switch (gripperProperties.Configuration)
            {
                case GripperType.DigitalIO:
                    ExecuteDIO();
                    break;
                case GripperType.Servo:
                    ExecuteServo();
                    break;
            }
        }

        /// <summary>
        /// Executes the servo position by jogging to the joints of the position
        /// </summary>
        private void ExecuteServo()
        {
            // The reference is taken before the jog and released in the finally block, so it is
            // freed even if a read fails or the jog throws.
            var reference = jogToManager.GetReference();

            try
            {
                // If either position cannot be read, the method returns without moving, and the
                // reference is still released.
                if (!controllerHelper.DataLoggingInfo.GetJointPosition(robotNumber, out var jlp))
                    return;

                if (!controllerHelper.DataLoggingInfo.GetCartesianPosition(robotNumber, out var cartpos))
                    return;

                // Axis
                var axis = gripperProperties.JointNumber;

                // UR does not support servo gripper
                if (axis == -1)
                    axis = 4;

                // Apply the new position to update the tool
                jlp[axis] = isOpenPosition ? gripperProperties.ServoOpenPosition : gripperProperties.ServoClosePosition;

                // Joint location used as jog destination
                var locationData = new LocationData("temp");
                locationData.Type = LocationType.Angles;
                locationData.JointPosition = jlp;

                jogToManager.Destination = locationData;
                // The current Cartesian position is passed with the joint destination so the jog
                // manager has a consistent resolved pose.
                jogToManager.ResolvedCartesianPosition = cartpos;

                jogToManager.JogStart();
                // The short pause gives the jog time to become active; without it the loop below
                // could see it as inactive and stop immediately.
                Thread.Sleep(250);
                while (jogToManager.IsJogActive)
                {
                    Thread.Sleep(10);
                }
                jogToManager.JogStop();

                // Waits until the movement or the driver has stopped and then continues the GPL
                Wait(() => !jogToManager.IsBackgroundExecuting, 10000);
            }
            finally
            {
                jogToManager.RemoveReference(reference);
            }
        }

        /// <summary>
        /// Sets or resets the output signal(s) using OPEN/CLOSE
        /// </summary>
        private void ExecuteDIO()
        {
            // The two outputs are always driven to opposite states, so open and close are never
            // requested together.
            if (isOpenPosition)
            {
                ChangeSignal(gripperProperties.OpenOutputSignal);
                ChangeSignal(-gripperProperties.CloseOutputSignal);
            }
            else
            {
                ChangeSignal(-gripperProperties.OpenOutputSignal);
                ChangeSignal(gripperProperties.CloseOutputSignal);
            }
        }

        /// <summary>
        /// Changes the signal depending on the signal number
        /// </summary>
        /// <param name="signalNumber">Signal number</param>
        private void ChangeSignal(int signalNumber)
        {
            // The sign carries the level: positive sets the output on, negative sets it off, for
            // example -5 turns output 5 off.
            var signal = Math.Abs(signalNumber);
            var val = signalNumber >= 0;

            // Zero means no output is assigned, so nothing is forced for it.
            if (signalNumber != 0)
            {
                controllerHelper.DigitalIOInfo.ForceSignal(signal, val);
                // The force is cleared right after it is applied, so the output keeps its new
                // state without remaining forced.
                controllerHelper.DigitalIOInfo.ClearSignalForce(signal);
            }
        }
    }
}
