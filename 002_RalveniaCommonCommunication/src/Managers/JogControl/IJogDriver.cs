/*
 * Declares a jog driver that selects a robot and axis, jogs it by speed and direction, and reads
 * positions, torques, duty cycles, free joints, power state and jog mode state by robot index. It
 * also sets the system speed, the jog mode and power, and homes the robot. DriverUpdated carries
 * plain EventArgs, so handlers have to query the driver for the new state.
 */
using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    /// <summary>
    ///  The IJogDriver interface.
    /// </summary>
    public interface IJogDriver
    {
        event EventHandler<EventArgs> DriverUpdated;

        /// <summary>
        /// Get a boolean property value, indicating whether the JogDriver is active.
        /// </summary>
        bool IsActive { get; }

        JogMode[] AvailableJogModes { get; }

        bool SupportsIncrementalJogMode { get; }

        void Enable();

        void Disable();

        String[] GetAvailableRobots();

        String GetRobotName(Int32 robotIndex);

        String[] GetAvailableModeText(JogMode mode, Int32 robotIndex);

        Double GetJogCartesianIncrement(Int32 robotIndex, Int32 jogSpeed);

        Double GetJogJointIncrement(Int32 robotIndex, Int32 axisIndex, Int32 jogSpeed);

        Int32 GetSystemSpeed();

        bool GetCartesianPosition(Int32 robotIndex, out GplTransform transform);

        bool GetJointPosition(Int32 robotIndex, out GplJointPosition position);

        bool GetToolTransform(Int32 robotIndex, out GplTransform transform);

        bool ReadTorquePercentages(int robotIndex, out double[] values);

        bool ReadDutyCyclePercentages(int robotIndex, out double[] values);

        Int32 ReadFreeJointMask(Int32 robotIndex);

        PowerAutoExecStates ReadState(Int32 robotIndex);

        /// <summary>
        /// Five out parameters return the jog mode flag, the mode, the axis, the error text and the
        /// homing status in one call.
        /// </summary>
        void GetControllerJogModeState(out Boolean isJogMode, out JogMode jogMode, out Int32 jogModeAxis, out String jogErrorState, out Boolean isHomed);

        void HomeRobot();

        void SetSystemSpeed(Int32 speed);

        /// <summary>
        /// JogService takes only speed and direction; the robot and axis selection passes through
        /// JogInitialize.
        /// </summary>
        void JogInitialize(Int32 selectedRobot, Int32 selectedAxis);

        void JogService(Int32 speed, Int32 direction);

        void JogStop();

        void SetJogMode(JogMode mode);

        void ChangePowerState(Boolean enable);
             
        /// <summary>
        /// Takes the same PowerAutoExecStates type that ReadState returns.
        /// </summary>
        String GetPowerStateStatusMessage(PowerAutoExecStates status);
    }
}
