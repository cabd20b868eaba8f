/*
 * Presents one jog driver to callers while delegating every query and command to either a
 * controller-backed driver or a virtual one. The online driver is chosen whenever it reports
 * itself active; otherwise the offline driver serves the call. Both inner drivers are enabled,
 * disabled and listened to together, so either can take over without setup. When the online driver
 * answers position or tool queries for robot 1, the result is also written into the shared robot
 * descriptor context, which the offline driver was built with as well.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Drivers
{
    public class CalvobexJogDriver : JogDriverBase
    {
        /// <summary>
        /// Shared with the virtual driver, so values written here from controller readings reach
        /// the offline side.
        /// </summary>
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IJogDriver onlineDriver;
        private readonly IJogDriver offlineDriver;

        /// <summary>
        /// Evaluated on every access, so each call goes to whichever driver is active at that
        /// moment, and a sequence such as JogInitialize, JogService, JogStop can span both if the
        /// online state changes between steps.
        /// </summary>
        private IJogDriver ActiveDriver => onlineDriver.IsActive ? onlineDriver : offlineDriver;

        /// <summary>
        /// Always true, because one of the two inner drivers always serves the request.
        /// </summary>
        public override bool IsActive => true;

        public override bool SupportsIncrementalJogMode => ActiveDriver.SupportsIncrementalJogMode;

        public override JogMode[] AvailableJogModes => ActiveDriver.AvailableJogModes;

        public CalvobexJogDriver(ILogService logService, ILanguageService languageService, IRobotDescriptorContext robotDescriptorContext, ControllerHelper controller)
            : base(languageService)
        {
            this.robotDescriptorContext = robotDescriptorContext;

            onlineDriver = new JogControllerDriver(languageService, controller);
            offlineDriver = new JogVirtualDriver(logService, languageService, robotDescriptorContext);

            // Updates from either inner driver are re-raised as this driver's own update,
            // whichever one is currently active.
            onlineDriver.DriverUpdated += (sender, args) => OnDriverUpdated();
            offlineDriver.DriverUpdated += (sender, args) => OnDriverUpdated();
        }

        /// <summary>
        /// Both drivers are enabled, not only the active one, so a switch from offline to online
        /// needs no extra enable step.
        /// </summary>
        public override void Enable()
        {
            onlineDriver.Enable();
            offlineDriver.Enable();
        }

        public override void Disable()
        {
            onlineDriver.Disable();
            offlineDriver.Disable();
        }

        public override string[] GetAvailableRobots() => ActiveDriver.GetAvailableRobots();

        public override string GetRobotName(int robotIndex) => ActiveDriver.GetRobotName(robotIndex);

        public override string[] GetAvailableModeText(JogMode mode, int robotIndex) => ActiveDriver.GetAvailableModeText(mode, robotIndex);

        public override double GetJogCartesianIncrement(int robotIndex, int jogSpeed) => ActiveDriver.GetJogCartesianIncrement(robotIndex, jogSpeed);

        public override double GetJogJointIncrement(int robotIndex, int axisIndex, int jogSpeed) => ActiveDriver.GetJogJointIncrement(robotIndex, axisIndex, jogSpeed);

        public override int GetSystemSpeed() => ActiveDriver.GetSystemSpeed();

        public override bool GetCartesianPosition(int robotIndex, out GplTransform transform) => ActiveDriver.GetCartesianPosition(robotIndex, out transform);

        /// <summary>
        /// Returns the active driver's success flag unchanged; the descriptor update is a side
        /// effect only.
        /// </summary>
        public override bool GetJointPosition(int robotIndex, out GplJointPosition position)
        {
            bool result = ActiveDriver.GetJointPosition(robotIndex, out position);

            // The reading is mirrored only for robot index 1, only on success, and only while the
            // controller driver is active, so virtual readings are never written back.
            if (result && onlineDriver.IsActive && robotIndex == 1)
            {
                robotDescriptorContext.RepositionRobot(position);
            }

            return result;
        }

        public override bool GetToolTransform(int robotIndex, out GplTransform transform)
        {
            bool result = ActiveDriver.GetToolTransform(robotIndex, out transform);

            // Same rule as joint positions: a successful controller reading for robot 1 replaces
            // the descriptor's tool transformation.
            if(result && onlineDriver.IsActive && robotIndex == 1)
            {
                robotDescriptorContext.ToolTransformation = transform;
            }

            return result;
        }
        public override bool ReadTorquePercentages(int robotIndex, out double[] values) => ActiveDriver.ReadTorquePercentages(robotIndex, out values);

        public override bool ReadDutyCyclePercentages(int robotIndex, out double[] values) => ActiveDriver.ReadDutyCyclePercentages(robotIndex, out values);

        public override int ReadFreeJointMask(int robotIndex) => ActiveDriver.ReadFreeJointMask(robotIndex);

        public override PowerAutoExecStates ReadState(int robotIndex) => ActiveDriver.ReadState(robotIndex);

        public override void GetControllerJogModeState(out bool isJogMode, out JogMode jogMode, out int jogModeAxis, out string jogErrorState, out bool isHomed) => ActiveDriver.GetControllerJogModeState(out isJogMode, out jogMode, out jogModeAxis, out jogErrorState, out isHomed);

        public override void HomeRobot() => ActiveDriver.HomeRobot();

        public override void SetSystemSpeed(int speed) => ActiveDriver.SetSystemSpeed(speed);

        public override void JogInitialize(int selectedRobot, int selectedAxis) => ActiveDriver.JogInitialize(selectedRobot, selectedAxis);

        public override void JogService(int speed, int direction) => ActiveDriver.JogService(speed, direction);

        public override void JogStop() => ActiveDriver.JogStop();

        public override void SetJogMode(JogMode mode) => ActiveDriver.SetJogMode(mode);

        public override void ChangePowerState(bool enable) => ActiveDriver.ChangePowerState(enable);

        public override string GetPowerStateStatusMessage(PowerAutoExecStates status) => ActiveDriver.GetPowerStateStatusMessage(status);
    }
}
