using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    /// <summary>
    /// A driver used when the robot is emulated.
    /// </summary>
    public class JogVirtualDriver : JogDriverBase
    {
        #region Constants

        /// <summary>
        /// The maximum speed of movement for each joint in degrees per second.
        /// </summary>
        private const double MaxJointSpeed = 100;

        #endregion

        #region Members

        /// <summary>
        /// Defines the robot descriptor context.
        /// </summary>
        private readonly IRobotDescriptorContext robotDescriptorContext;

        /// <summary>
        /// Defines the background executor.
        /// </summary>
        private readonly BackgroundExecutor backgroundExecutor;

        /// <summary>
        /// The system speed.
        /// </summary>
        private int systemSpeed;

        /// <summary>
        /// Indicates whether jog mode is active.
        /// </summary>
        private bool isJogModeEnabled;

        /// <summary>
        /// Defines the current jog mode.
        /// </summary>
        private JogMode jogModeState;

        /// <summary>
        /// Indicates the exact jog mode axis. (Starts at 0).
        /// </summary>
        private int jogModeAxisIndex;

        /// <summary>
        /// Indicates whether jog tick service is jogging.
        /// </summary>
        private bool jogServiceIsJogging;

        /// <summary>
        /// The current jog speed from 0 to 100.
        /// </summary>
        private int jogServiceSpeed;

        /// <summary>
        /// The current jog direction (either), 1 or -1.
        /// </summary>
        private int jogServiceDirection;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the robot descriptor.
        /// </summary>
        private RobotDescriptor RobotDescriptor => robotDescriptorContext.RobotDescriptor;

        /// <summary>
        /// Gets a value indicating whether this <see cref="JogVirtualDriver"/> is active.
        /// </summary>
        public override bool IsActive => true;

        /// <summary>
        /// Gets a value indicating whether incremental jog mode is supported.
        /// </summary>
        public override bool SupportsIncrementalJogMode => false;

        /// <summary>
        /// Gets the available jog modes.
        /// </summary>
        public override JogMode[] AvailableJogModes => new[] { JogMode.Idle, JogMode.Joint, JogMode.World, JogMode.Tool };

        #endregion

        /// <summary>
        /// The descriptor context is the simulated robot; every position read and every jog move
        /// goes through it, so this driver keeps no pose of its own.
        /// </summary>
        public JogVirtualDriver(ILogService logService, ILanguageService languageService, IRobotDescriptorContext robotDescriptorContext)
            : base(languageService)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            // When the descriptor changes, the joint count and limits may change, so listeners are
            // told to rebuild their jog directions.
            this.robotDescriptorContext.DescriptorChanged += (sender, args) => OnDriverUpdated();
            this.backgroundExecutor = new BackgroundExecutor(logService);

            // The system speed is only stored and returned here; it does not scale the simulated
            // jog rate.
            this.systemSpeed = 100;
            this.jogModeState = JogMode.Idle;
        }

        #region Methods

        /// <summary>
        /// Called when this manager is no longer required.
        /// </summary>
        public override void Disable()
        {
            // Clearing the flag ends the PerformJog loop after its current pass; the background
            // worker is not aborted.
            this.jogServiceIsJogging = false;

            base.Disable();
        }

        /// <summary>
        /// Gets a list of available robots.
        /// </summary>
        public override string[] GetAvailableRobots()
        {
            return new[] { this.RobotDescriptor.RobotName };
        }

        /// <summary>
        /// Gets the name of the robot.
        /// </summary>
        public override string GetRobotName(int robotIndex)
        {
            return this.RobotDescriptor.RobotName;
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
                    // The idle and unknown modes return a single prompt entry, so callers never
                    // get an empty list to show.
                    modes.Add(Translate("Common_SelectJogMode"));
                    break;

                case JogMode.Joint:
                    var axesCount = RobotDescriptor.JointCount;
                    // Entries are numbered from 1 for display, while the jog axis index is also
                    // 1-based and is reduced by one before use.
                    for (var n = 0; n < axesCount; n++)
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
        /// <remarks>
        /// In millimetres or degrees.
        /// </remarks>
        public override double GetJogCartesianIncrement(int robotIndex, int jogSpeed)
        {
            // The simulation has no tick-based increment, so a fixed step of 1 is reported
            // whatever the speed.
            return 1;
        }

        /// <summary>
        /// Gets the actual increment for a joint jog step.
        /// </summary>
        /// <remarks>
        /// In millimetres or degrees.
        /// </remarks>
        public override double GetJogJointIncrement(int robotIndex, int axisIndex, int jogSpeed)
        {
            return 1;
        }

        /// <summary>
        /// Gets the system speed.
        /// </summary>
        public override int GetSystemSpeed()
        {
            return this.systemSpeed;
        }

        /// <summary>
        /// Reads the cartesian position.
        /// </summary>
        public override bool GetCartesianPosition(int robotIndex, out GplTransform transform)
        {
            return robotDescriptorContext.GetCurrentCartesianPosition(out transform);
        }

        /// <summary>
        /// Reads the joint position.
        /// </summary>
        public override bool GetJointPosition(int robotIndex, out GplJointPosition position)
        {
            // The stored position may hold more values than the robot has joints, so it is cut
            // down to JointCount.
            var jointPositions = robotDescriptorContext.RobotPosition.ToArray().Take(robotDescriptorContext.RobotDescriptor.JointCount).ToArray();
            position = new GplJointPosition(jointPositions);
            return true;
        }

        /// <summary>
        /// Reads the tool transform.
        /// </summary>
        public override bool GetToolTransform(int robotIndex, out GplTransform transform)
        {
            transform = new GplTransform(robotDescriptorContext.ToolTransformation);
            return true;
        }

        /// <summary>
        /// Reads the torque percentage.
        /// </summary>
        public override bool ReadTorquePercentages(int robotIndex, out double[] values)
        {
            // The simulation has no amplifier data, so an empty array and false tell callers that
            // nothing was read.
            values = new double[0];
            return false;
        }

        /// <summary>
        /// Reads the duty cycle percentage.
        /// </summary>
        public override bool ReadDutyCyclePercentages(int robotIndex, out double[] values)
        {
            values = new double[0];
            return false;
        }

        /// <summary>
        /// Reads the free joint mask.
        /// </summary>
        public override int ReadFreeJointMask(int robotIndex)
        {
            return 0;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public override PowerAutoExecStates ReadState(int robotIndex)
        {
            // The emulated robot always reports itself as ready, so power and calibration checks
            // never block jogging.
            return PowerAutoExecStates.GPLReady;
        }

        /// <summary>
        /// Gets the jog mode state.
        /// </summary>
        public override void GetControllerJogModeState(out bool isJogMode, out JogMode jogMode, out int jogModeAxis, out string jogErrorState, out bool isHomed)
        {
            isJogMode = isJogModeEnabled;
            jogMode = this.jogModeState;
            // The stored axis is 1-based, as passed to JogInitialize, while the reported axis is
            // 0-based. For example, a stored 1 is reported as 0.
            jogModeAxis = this.jogModeAxisIndex - 1;
            jogErrorState = string.Empty;
            isHomed = true;
        }

        /// <summary>
        /// Calibrates the robot.
        /// </summary>
        public override void HomeRobot()
        {
        }

        /// <summary>
        /// Sets the system speed.
        /// </summary>
        public override void SetSystemSpeed(int speed)
        {
            this.systemSpeed = speed;
        }

        /// <summary>
        /// Initializes jogging.
        /// </summary>
        public override void JogInitialize(int selectedRobot, int selectedAxis)
        {
            // The value is kept 1-based; the Increment methods and GetControllerJogModeState
            // subtract one when they read it.
            this.jogModeAxisIndex = selectedAxis;
        }

        /// <summary>
        /// Jogs the servo.
        /// </summary>
        public override void JogService(int speed, int direction)
        {
            // The descriptor read here is not used later in this method.
            var robotDescriptor = RobotDescriptor;

            // Don't jog unless jog mode is enabled.
            if (!isJogModeEnabled)
            {
                return;
            }

            // Speed and direction are updated on every call, so a loop that is already running
            // picks up the new values on its next pass.
            this.jogServiceSpeed = speed;
            this.jogServiceDirection = direction;

            // If not jogging the start a new thread to jog, otherwise it will jog automatically.
            if (!this.backgroundExecutor.IsRunning)
            {
                // The flag is set before the worker starts; otherwise the loop could see false and
                // exit straight away.
                this.jogServiceIsJogging = true;
                this.backgroundExecutor.BeginInvoke(this.PerformJog);
            }
        }

        /// <summary>
        /// Performs the jog action via simulation.
        /// </summary>
        private void PerformJog()
        {
            // Environment.TickCount is an int in milliseconds. The subtraction below stays correct
            // across wrap-around, because the int difference wraps as well.
            var heartbeat = Environment.TickCount;
            // On the first pass the elapsed time is 0, so the Increment methods skip it; movement
            // starts on the second pass.
            var heartbeatDifference = (long)0;

            while (this.jogServiceIsJogging)
            {
                // The Idle, Unknown and Free modes fall through without moving, but the loop keeps
                // running until it is stopped.
                switch (this.jogModeState)
                {
                    case JogMode.Joint:
                        // Increment using the joint position.
                        this.IncrementJoint(this.jogServiceSpeed, this.jogServiceDirection, heartbeatDifference);
                        break;

                    case JogMode.Tool:
                        // Increment using cartesian (tool) and inverse kinematics.
                        this.IncrementCartesian(this.jogServiceSpeed, this.jogServiceDirection, heartbeatDifference, this.OffsetTool);
                        break;

                    case JogMode.World:
                        // Increment using cartesian (world) and inverse kinematics.
                        this.IncrementCartesian(this.jogServiceSpeed, this.jogServiceDirection, heartbeatDifference, this.OffsetWorld);
                        break;
                }

                // With the 10 ms sleep, each pass usually sees about 10 to 16 ms of elapsed time,
                // which sets the step size.
                Thread.Sleep(10);

                // The measured real interval is used in place of the nominal 10 ms, so the jog
                // rate stays the same even when sleeps run long.
                heartbeatDifference = (Environment.TickCount - heartbeat);
                heartbeat = Environment.TickCount;
            }
        }

        /// <summary>
        /// Increments and positions the robot for joint.
        /// </summary>
        private void IncrementJoint(int speed, int direction, long serviceTime)
        {
            // The jog axis is stored 1-based and converted here to a 0-based array index.
            var axis = this.jogModeAxisIndex - 1;
            var robotDescriptor = this.robotDescriptorContext.RobotDescriptor;
            // A copy of the position is changed and then sent back through RepositionRobot. It is
            // not edited in place.
            var jointPositionArray = this.robotDescriptorContext.RobotPosition.ToArray();
            var jointMinLimits = robotDescriptor.JointSoftMinimumLimits;
            var jointMaxLimits = robotDescriptor.JointSoftMaximumLimits;

            // Ensure heartbeat is not zero and axis is valid before proceeding.
            if ((serviceTime == 0) || (axis < 0) || (axis >= jointPositionArray.Length) || (axis >= jointMinLimits.Length) || (axis >= jointMaxLimits.Length))
            {
                return;
            }

            // Calculate jog amount and jog.
            var jogAmount = this.GetJogAmount(serviceTime, speed);
            // With speed 50 and 10 ms elapsed, the step is 0.5 degrees, taken in the given
            // direction.
            var value = jointPositionArray[axis] + (direction * jogAmount);

            // Clip value.
            if (value < jointMinLimits[axis])
            {
                value = jointMinLimits[axis];
            }

            if (value > jointMaxLimits[axis])
            {
                value = jointMaxLimits[axis];
            }

            // Update position.
            jointPositionArray[axis] = value;
            this.robotDescriptorContext.RepositionRobot(new GplJointPosition(jointPositionArray));
        }

        /// <summary>
        /// Increments and positions the robot for cartesian.
        /// </summary>
        private void IncrementCartesian(int speed, int direction, long serviceTime, Func<int, double, GplTransform, GplTransform> offsetFunction)
        {
            // Axes 0 to 5 map to X, Y, Z, RX, RY and RZ, in the same order as the mode text list.
            var axis = this.jogModeAxisIndex - 1;

            // Ensure heartbeat is not zero and axis is valid before proceeding.
            if ((serviceTime == 0) || (axis < 0) || (axis >= 6))
            {
                return;
            }

            // Get current position.
            if (!this.robotDescriptorContext.GetCurrentCartesianPosition(out var transform))
            {
                return;
            }

            // Calculate jog value.
            var jogAmount = direction * this.GetJogAmount(serviceTime, speed);

            // Move axis.
            transform = offsetFunction(axis, jogAmount, transform);

            // Convert to joint angles.
            if (!this.robotDescriptorContext.ToJointPosition(transform, out var position))
            {
                return;
            }

            // Update position.
            this.robotDescriptorContext.RepositionRobot(position);
        }

        /// <summary>
        /// Offsets the world coordinate.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="jogAmount">The amount of increment.</param>
        /// <param name="transform">The source transform.</param>
        /// <returns>Returns the destination transform.</returns>
        private GplTransform OffsetWorld(int axis, double jogAmount, GplTransform transform)
        {
            // Translations are added directly in world coordinates. Rotations are taken about
            // world axes placed at the tool point.
            switch (axis)
            {
                case 0: // X
                case 1: // Y
                case 2: // Z
                    var values = transform.ToArray();
                    // This relies on the first three values of ToArray being X, Y and Z, as the
                    // case labels show.
                    values[axis] += jogAmount;
                    return new GplTransform(values);

                case 3: // RX
                    var rxTransform = new GplTransform(0, 0, 0, transform.Yaw, transform.Pitch, transform.Roll);
                    // The pose's own rotation is removed, the world rotation is applied, and the
                    // pose's rotation is put back. This turns about the world axis without moving
                    // the tool point.
                    return transform * -rxTransform * GplTransform.RX(jogAmount) * rxTransform;

                case 4: // RY
                    var ryTransform = new GplTransform(0, 0, 0, transform.Yaw, transform.Pitch, transform.Roll);
                    return transform * -ryTransform * GplTransform.RY(jogAmount) * ryTransform;

                case 5: // RZ
                    var rzTransform = new GplTransform(0, 0, 0, transform.Yaw, transform.Pitch, transform.Roll);
                    return transform * -rzTransform * GplTransform.RZ(jogAmount) * rzTransform;
            }

            return transform;
        }

        /// <summary>
        /// Offsets the tool coordinate.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="jogAmount">The amount of increment.</param>
        /// <param name="transform">The source transform.</param>
        /// <returns>Returns the destination transform.</returns>
        private GplTransform OffsetTool(int axis, double jogAmount, GplTransform transform)
        {
            // Multiplying on the right applies the offset in the tool's own frame.
            return transform * this.GetJogToolOffset(axis, jogAmount);
        }

        /// <summary>
        /// Gets a tool offset for jogging.
        /// </summary>
        /// <param name="axis">The axis.</param>
        /// <param name="jogAmount">The amount of increment.</param>
        /// <returns>Returns the jog transform.</returns>
        private GplTransform GetJogToolOffset(int axis, double jogAmount)
        {
            switch (axis)
            {
                case 0: // X
                case 1: // Y
                case 2: // Z
                    // A zero six-value array with one translation set builds a pure translation
                    // along that tool axis.
                    var values = new double[6];
                    values[axis] += jogAmount;
                    return new GplTransform(values);

                case 3: // RX
                    return GplTransform.RX(jogAmount);

                case 4: // RY
                    return GplTransform.RY(jogAmount);

                case 5: // RZ
                    return GplTransform.RZ(jogAmount);
            }

            // An unknown axis gives the identity, so the pose is left unchanged.
            return GplTransform.Identity;
        }

        /// <summary>
        /// Gets the delta amount based on the given parameters.
        /// </summary>
        private double GetJogAmount(long serviceTime, int speed)
        {
            // Amount to jog measured as a percentage of max joint speed in degrees second.
            var increment = (JogVirtualDriver.MaxJointSpeed * (serviceTime / 1000.0)) * (speed / JogVirtualDriver.MaxJointSpeed);
            return increment;
        }

        /// <summary>
        /// Stops jogging.
        /// </summary>
        public override void JogStop()
        {
            // This only stops the loop. Jog mode stays enabled, so a later JogService call starts
            // a new loop.
            this.jogServiceIsJogging = false;
        }

        /// <summary>
        /// Sets the jog mode.
        /// </summary>
        public override void SetJogMode(JogMode mode)
        {
            // Jog mode counts as enabled even when the mode is Idle. JogService then runs, but the
            // loop moves nothing.
            this.isJogModeEnabled = true;
            this.jogModeState = mode;
        }

        /// <summary>
        /// Changes the power state.
        /// </summary>
        public override void ChangePowerState(bool enable)
        {
        }

        public override string GetPowerStateStatusMessage(PowerAutoExecStates status)
        {
            // The same ready message is returned whatever status is passed in.
            return Translate("Common_JogControlManager_EmulatedRobotReady");
        }

        #endregion
    }
}
