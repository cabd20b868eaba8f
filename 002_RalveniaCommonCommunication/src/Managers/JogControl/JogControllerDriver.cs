using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    /// <summary>
    /// A driver used when the robot is fully connected.
    /// </summary>
    public class JogControllerDriver : JogDriverBase
    {
        #region Members

        /// <summary>
        /// Defines the controller.
        /// </summary>
        private readonly ControllerHelper controller;

        #endregion

        /// <summary>
        /// Gets a value indicating whether this <see cref="JogControllerDriver"/> is active.
        /// </summary>
        public override bool IsActive => this.controller.IsActive;

        /// <summary>
        /// Gets a value indicating whether incremental jog mode is supported.
        /// </summary>
        public override bool SupportsIncrementalJogMode => true;

        /// <summary>
        /// Gets the available jog modes.
        /// </summary>
        public override JogMode[] AvailableJogModes => new[] { JogMode.Idle, JogMode.Joint, JogMode.World, JogMode.Tool, JogMode.Free };

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="JogControllerDriver"/> class.
        /// </summary>
        public JogControllerDriver(ILanguageService languageService, ControllerHelper controller)
            : base(languageService)
        {
            this.controller = controller;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when this manager is required.
        /// </summary>
        public override void Enable()
        {
            // This subscribes to connection changes so listeners are told when the controller's
            // robots or axes may have changed. Disable must undo it, or the driver stays
            // referenced.
            this.controller.ConnectionStateChanged += Controller_ConnectionStateChanged;
        }

        /// <summary>
        /// Called when this manager is no longer required.
        /// </summary>
        public override void Disable()
        {
            // This does not call the base Disable, which does nothing.
            this.controller.ConnectionStateChanged -= Controller_ConnectionStateChanged;
        }

        /// <summary>
        /// Gets a list of available robots.
        /// </summary>
        public override string[] GetAvailableRobots()
        {
            var items = new List<string>();

            // With no active controller, the list is empty and no robot info is read.
            if (this.controller.IsActive == false)
            {
                return items.ToArray();
            }

            // Get jog modes.
            var robotCount = this.controller.SystemInfo.NumberOfRobots;
            for (var n = 0; n < robotCount; n++)
            {
                // Robot numbers on the controller start at 1, while the loop counter starts at 0.
                var robotName = this.controller.RobotAxisInfo.GetRobotName(n + 1);
                items.Add(robotName);
            }

            return items.ToArray();
        }

        /// <summary>
        /// Gets the name of the robot.
        /// </summary>
        public override string GetRobotName(int robotIndex)
        {
            return this.controller.RobotAxisInfo.GetRobotName(robotIndex);
        }

        /// <summary>
        /// Gets available mode text for a jog mode.
        /// </summary>
        public override string[] GetAvailableModeText(JogMode mode, int robotIndex)
        {
            var modes = new List<string>();

            switch (mode)
            {
                case JogMode.Unknown:
                case JogMode.Idle:
                    modes.Add(Translate("Common_SelectJogMode"));
                    break;

                case JogMode.Free:
                    // The first Free entry frees all joints, so joint entries start at position 1
                    // in this list, unlike in Joint mode.
                    modes.Add(Translate("Common_FreeAllJoints"));
                    var axesCount = this.controller.RobotAxisInfo.GetAxesCount(robotIndex);
                    for (var n = 0; n < axesCount; n++)
                    {
                        modes.Add(string.Format(Translate("Common_JogJoint"), n + 1));
                    }
                    break;

                case JogMode.Joint:
                    var axesCount2 = this.controller.RobotAxisInfo.GetAxesCount(robotIndex);
                    for (var n = 0; n < axesCount2; n++)
                    {
                        modes.Add(string.Format(Translate("Common_JogJoint"), n + 1));
                    }
                    break;

                case JogMode.World:
                case JogMode.Tool:
                    modes.Add(Translate("Common_JogDirection_X"));
                    modes.Add(Translate("Common_JogDirection_Y"));
                    modes.Add(Translate("Common_JogDirection_Z"));
                    modes.Add(Translate("Common_JogDirection_RX"));
                    modes.Add(Translate("Common_JogDirection_RY"));
                    modes.Add(Translate("Common_JogDirection_RZ"));
                    break;
            }

            return modes.ToArray();
        }

        /// <summary>
        /// Gets the actual increment for a cartesian jog step.
        /// </summary>
        public override double GetJogCartesianIncrement(int robotIndex, int jogSpeed)
        {
            var maxCartesianSpeed = this.controller.DynamicInfo.ReadMaxCartesianSpeed(robotIndex);
            // Dividing by 100f turns a speed of 0 to 100 into a fraction. For example, 50 becomes
            // 0.5.
            var speedPercent = jogSpeed / 100f;
            var jogTickPercent = this.controller.HomeAndJogInfo.ReadCartesianJogTickPercentage(robotIndex);
            // The step per jog tick is max speed × speed fraction × tick fraction. For example,
            // 250 × 0.5 × 0.01 gives 1.25.
            var incrementValue = (maxCartesianSpeed * speedPercent) * jogTickPercent;
            return incrementValue;
        }

        /// <summary>
        /// Gets the actual increment for a joint jog step.
        /// </summary>
        public override double GetJogJointIncrement(int robotIndex, int axisIndex, int jogSpeed)
        {
            var maxJointSpeed = this.controller.DynamicInfo.ReadMaxJointSpeed(robotIndex, axisIndex);
            var speedPercent = jogSpeed / 100f;
            var jogTickPercent = this.controller.HomeAndJogInfo.ReadJointJogTickPercentage(robotIndex);
            var incrementValue = (maxJointSpeed * speedPercent) * jogTickPercent;
            return incrementValue;
        }

        /// <summary>
        /// Gets the system speed.
        /// </summary>
        public override int GetSystemSpeed()
        {
            return this.controller.SystemTaskInfo.SystemSpeed;
        }

        /// <summary>
        /// Reads the cartesian position.
        /// </summary>
        public override bool GetCartesianPosition(int robotIndex, out GplTransform transform)
        {
            var success = this.controller.DataLoggingInfo.GetCartesianPosition(robotIndex, out var position);
            // On a failed read, the out value is set to null instead of a partial value.
            transform = success ? position : null;
            return success;
        }

        /// <summary>
        /// Reads the joint position.
        /// </summary>
        public override bool GetJointPosition(int robotIndex, out GplJointPosition position)
        {
            var success = this.controller.DataLoggingInfo.GetJointPosition(robotIndex, out var jointPosition);
            position = success ? jointPosition : null;
            return success;
        }

        /// <summary>
        /// Reads the tool transform.
        /// </summary>
        public override bool GetToolTransform(int robotIndex, out GplTransform transform)
        {
            var success = this.controller.DataLoggingInfo.GetToolTransformation(robotIndex, out var toolTransform);
            transform = success ? toolTransform : null;
            return success;
        }

        /// <summary>
        /// Reads the torque percentage.
        /// </summary>
        public override bool ReadTorquePercentages(int robotIndex, out double[] values)
        {
            var success = this.controller.AmplifierInfo.ReadMotorTorquePercentages(robotIndex, out var torques);
            // Values are widened to double so both drivers return the same type.
            values = success ? torques.Select(v => (double)v).ToArray() : new double[0];
            return success;
        }

        /// <summary>
        /// Reads the duty cycle percentage.
        /// </summary>
        public override bool ReadDutyCyclePercentages(int robotIndex, out double[] values)
        {
            var success = this.controller.AmplifierInfo.ReadDutyCyclePercentages(robotIndex, out var torques);
            values = success ? torques.Select(v => (double)v).ToArray() : new double[0];
            return success;
        }

        /// <summary>
        /// Reads the free joint mask.
        /// </summary>
        public override int ReadFreeJointMask(int robotIndex)
        {
            return this.controller.DataLoggingInfo.ReadTorqueControlJointMask(robotIndex);
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public override PowerAutoExecStates ReadState(int robotIndex)
        {
            return this.controller.OperationInfo.ReadPowerAutoExecState(robotIndex);
        }

        /// <summary>
        /// Gets the jog mode state.
        /// </summary>
        public override void GetControllerJogModeState(out bool isJogMode, out JogMode jogMode, out int jogModeAxis, out string jogErrorState, out bool isHomed)
        {
            isJogMode = this.controller.OperationInfo.IsJogModeEnabled;
            jogMode = this.controller.SystemTaskInfo.JogModeState;
            // The controller's axis is 1-based and is reported 0-based, the same as in the virtual
            // driver.
            jogModeAxis = this.controller.SystemTaskInfo.JogModeAxis - 1;
            // An error status is read only while a jog mode is active; in Idle it is empty.
            jogErrorState = jogMode == JogMode.Idle ? string.Empty : this.controller.SystemTaskInfo.JogErrorStatus;
            isHomed = this.controller.HomeAndJogInfo.IsHomed;
        }

        /// <summary>
        /// Calibrates the robot.
        /// </summary>
        public override void HomeRobot()
        {
            this.controller.OperationInfo.Calibrate();
        }

        /// <summary>
        /// Sets the system speed.
        /// </summary>
        public override void SetSystemSpeed(int speed)
        {
            // The speed is written only when the controller is active; otherwise the call does
            // nothing.
            if (this.controller.IsActive)
            {
                this.controller.SystemTaskInfo.SystemSpeed = speed;
            }
        }

        /// <summary>
        /// Initializes jogging.
        /// </summary>
        public override void JogInitialize(int selectedRobot, int selectedAxis)
        {
            this.controller.SystemTaskInfo.JogModeRobot = selectedRobot;
            this.controller.SystemTaskInfo.JogModeAxis = selectedAxis;
        }

        /// <summary>
        /// Jogs the servo.
        /// </summary>
        public override void JogService(int speed, int direction)
        {
            // The direction is folded into the sign of the speed. For example, speed 30 in
            // direction -1 sends -30.
            var jogSpeed = speed * direction;
            // The controller is sent a heartbeat each time; continued jogging depends on these
            // calls being repeated.
            this.controller.SystemTaskInfo.ServiceJogHeartbeat(jogSpeed);
        }

        /// <summary>
        /// Stops jogging.
        /// </summary>
        public override void JogStop()
        {
            this.controller.SystemTaskInfo.StopJogging();
            // After stopping, the jog robot is set back to robot 1.
            this.controller.SystemTaskInfo.JogModeRobot = 1;
        }

        /// <summary>
        /// Sets the jog mode.
        /// </summary>
        public override void SetJogMode(JogMode mode)
        {
            // Jog mode is turned on for every mode except Idle.
            this.controller.OperationInfo.IsJogModeEnabled = mode != JogMode.Idle;
            this.controller.SystemTaskInfo.JogModeState = mode;
        }

        /// <summary>
        /// Changes the power state.
        /// </summary>
        public override void ChangePowerState(bool enable)
        {
            this.controller.OperationInfo.SetPowerState(enable);
        }

        /// <summary>
        /// Called when the connection state changes.
        /// </summary>
        private void Controller_ConnectionStateChanged(bool isConnected)
        {
            this.OnDriverUpdated();
        }

        #endregion
    }
}
