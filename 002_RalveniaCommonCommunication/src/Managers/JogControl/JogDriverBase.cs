using System;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.JogControl
{
    /// <summary>
    /// Defines the base contactor for a <see cref="JogControlManager" /> driver.
    /// </summary>
    public abstract class JogDriverBase : NotifierBase, IJogDriver
    {
        #region Members

        /// <summary>
        /// The language service.
        /// </summary>
        private readonly ILanguageService languageService;

        #endregion

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this <see cref="IJogDriver"/> is active.
        /// </summary>
        public abstract bool IsActive { get; }

        /// <summary>
        /// Gets a value indicating whether incremental jog mode is supported.
        /// </summary>
        public abstract bool SupportsIncrementalJogMode { get; }

        /// <summary>
        /// Gets the available jog modes.
        /// </summary>
        public abstract JogMode[] AvailableJogModes { get; }

        #endregion

        /// <summary>
        /// Occurs when this driver has been updated (such as a connection has changed). This means that the possible jog directions have changed.
        /// </summary>
        public event EventHandler<EventArgs> DriverUpdated;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="JogDriverBase"/> class.
        /// </summary>
        public JogDriverBase(ILanguageService languageService)
        {
            // Translate and the default status message depend on this service being set.
            this.languageService = languageService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets a list of available robots.
        /// </summary>
        public abstract string[] GetAvailableRobots();

        /// <summary>
        /// Gets the name of the robot.
        /// </summary>
        public abstract string GetRobotName(int robotIndex);

        /// <summary>
        /// Gets available mode text for a jog mode.
        /// </summary>
        public abstract string[] GetAvailableModeText(JogMode mode, int robotIndex);

        /// <summary>
        /// Gets the actual increment for a cartesian jog step.
        /// </summary>
        public abstract double GetJogCartesianIncrement(int robotIndex, int jogSpeed);

        /// <summary>
        /// Gets the actual increment for a joint jog step.
        /// </summary>
        public abstract double GetJogJointIncrement(int robotIndex, int axisIndex, int jogSpeed);

        /// <summary>
        /// Gets the system speed.
        /// </summary>
        public abstract int GetSystemSpeed();

        /// <summary>
        /// Reads the cartesian position.
        /// </summary>
        public abstract bool GetCartesianPosition(int robotIndex, out GplTransform transform);

        /// <summary>
        /// Reads the joint position.
        /// </summary>
        public abstract bool GetJointPosition(int robotIndex, out GplJointPosition position);

        /// <summary>
        /// Reads the tool transform.
        /// </summary>
        public abstract bool GetToolTransform(int robotIndex, out GplTransform transform);

        /// <summary>
        /// Reads the torque percentage.
        /// </summary>
        public abstract bool ReadTorquePercentages(int robotIndex, out double[] values);

        /// <summary>
        /// Reads the duty cycle percentage.
        /// </summary>
        public abstract bool ReadDutyCyclePercentages(int robotIndex, out double[] values);

        /// <summary>
        /// Reads the free joint mask.
        /// </summary>
        public abstract int ReadFreeJointMask(int robotIndex);

        /// <summary>
        /// Called when this manager is required.
        /// </summary>
        public virtual void Enable()
        {
        }

        /// <summary>
        /// Called when this manager is no longer required.
        /// </summary>
        public virtual void Disable()
        {
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        public abstract PowerAutoExecStates ReadState(int robotIndex);

        /// <summary>
        /// Gets the power state status message for the given status.
        /// </summary>
        /// <param name="status">The status.</param>
        public virtual string GetPowerStateStatusMessage(PowerAutoExecStates status)
        {
            // By default the status value itself is passed for translation. Drivers can override
            // this with a fixed message.
            return this.languageService.GetLanguageText(status);
        }

        /// <summary>
        /// Gets the jog mode state.
        /// </summary>
        public abstract void GetControllerJogModeState(out bool isJogMode, out JogMode jogMode, out int jogModeAxis, out string jogErrorState, out bool isHomed);

        /// <summary>
        /// Calibrates the robot.
        /// </summary>
        public abstract void HomeRobot();

        /// <summary>
        /// Sets the system speed.
        /// </summary>
        public abstract void SetSystemSpeed(int speed);

        /// <summary>
        /// Initializes jogging.
        /// </summary>
        public abstract void JogInitialize(int selectedRobot, int selectedAxis);

        /// <summary>
        /// Jogs the servo.
        /// </summary>
        public abstract void JogService(int speed, int direction);

        /// <summary>
        /// Stops jogging.
        /// </summary>
        public abstract void JogStop();

        /// <summary>
        /// Sets the jog mode.
        /// </summary>
        public abstract void SetJogMode(JogMode mode);

        /// <summary>
        /// Changes the power state.
        /// </summary>
        public abstract void ChangePowerState(bool enable);

        /// <summary>
        /// Raises the <see cref="DriverUpdated" /> event.
        /// </summary>
        protected void OnDriverUpdated()
        {
            // The handler is copied through ?. before the call, so a subscriber that removes
            // itself at the same moment cannot cause a null call.
            this.DriverUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Translates a language key.
        /// </summary>
        protected string Translate(string languageKey)
        {
            // Keys are looked up through the language service, so the text follows the current
            // language.
            return this.languageService.GetLanguageText(languageKey);
        }

        #endregion
    }
}
