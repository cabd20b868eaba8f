using Ralvenia.Common.Communication.Protocols.GplComm;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Provides operation-related information and operation commands.
    /// </summary>
    public class OperationInformation : InformationBase
    {
        /// <summary>
        /// Gets or sets the automatic execution mode.
        /// </summary>
        public AutoExecutionMode ExecutionMode
        {
            get
            {
                int value;
                if (!Handle.ReadDataIDInt(ParameterDatabase.OperationModes_AutomaticExecutionMode, 0, 0, 0, out value))
                {
                    // A failed or unparsable read gives Unknown instead of an exception.
                    return AutoExecutionMode.Unknown;
                }

                // Any integer is cast as it stands, so a value with no matching member passes
                // through unchanged.
                return (AutoExecutionMode)value;
            }
            set
            {
                int valueToSet = (int)value;
                Handle.SetDataID(ParameterDatabase.OperationModes_AutomaticExecutionMode, StringUtils.ToString(valueToSet));
            }
        }

        /// <summary>
        /// Gets the current (actual) execution mode.
        /// </summary>
        public AutoExecutionMode CurrentExecutionMode
        {
            get
            {
                int value;
                if (!Handle.ReadDataIDInt(ParameterDatabase.OperationModes_ActualAutomaticExecutionMode, 0, 0, 0, out value))
                {
                    return AutoExecutionMode.Unknown;
                }

                return (AutoExecutionMode)value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this controller automatically enters auto execution mode on startup.
        /// </summary>
        public bool AutoStartAutoExecutionMode
        {
            get
            {
                // Any reply other than exactly "0" counts as true, including an empty reply or a
                // failed read.
                return Handle.ReadDataID(ParameterDatabase.OperationModes_AutoStartAutoExecuteMode).objDataValue != "0";
            }
            set
            {
                string valueToSet = value ? "1" : "0";
                Handle.SetDataID(ParameterDatabase.OperationModes_AutoStartAutoExecuteMode, valueToSet);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether robot should try to automatically start specified <see cref="AutoStartProject"/> or not.
        /// </summary>
        public bool AutoStart
        {
            get
            {
                return Handle.ReadDataID(ParameterDatabase.OperationModes_AutoStartAGPLProject).objDataValue != "0";
            }
            set
            {
                string valueToSet = value ? "1" : "0";
                Handle.SetDataID(ParameterDatabase.OperationModes_AutoStartAGPLProject, valueToSet);
            }
        }

        /// <summary>
        /// Gets or sets an absolute path to a GPL project that should be automatically run on startup.
        /// Pass null or empty value to clear field.
        /// </summary>
        public string AutoStartProject
        {
            get
            {
                return Handle.ReadDataID(ParameterDatabase.OperationModes_AutoStartGPLProjectFile).objDataValue;
            }
            set
            {
                string valueToSet = value == null ? string.Empty : value;
                // The path is wrapped in double quotes, so null becomes "" and clears the field.
                // Quotes inside the path are not escaped.
                Handle.SetDataID(ParameterDatabase.OperationModes_AutoStartGPLProjectFile, "\"" + valueToSet + "\"");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this controller home robots automatically at startup.
        /// </summary>
        public bool AutoHomeAtStartup
        {
            get
            {
                return Handle.ReadDataID(ParameterDatabase.OperationModes_AutoHomeAtStartup).objDataValue != "0";
            }
            set
            {
                string valueToSet = value ? "1" : "0";
                Handle.SetDataID(ParameterDatabase.OperationModes_AutoHomeAtStartup, valueToSet);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this controller automatically enables power to all robots in auto execution mode at startup.
        /// </summary>
        public bool AutoPowerOnAtStartup
        {
            get { return Handle.ReadDataID(ParameterDatabase.OperationModes_AutomaticPowerOn).objDataValue != "0"; }
            set { string valueToSet = value ? "1" : "0"; Handle.SetDataID(ParameterDatabase.OperationModes_AutomaticPowerOn, valueToSet); }
        }

        /// <summary>
        /// Gets the current power state.
        /// </summary>
        public PowerStates CurrentPowerState
        {
            get
            {
                int value;
                // The read result is ignored, so a failed read gives the state cast from 0. Unit
                // -1 asks for the state across all robots.
                Handle.ReadDataIDInt(ParameterDatabase.OperationModes_PowerState, -1, 0, 0, out value);
                return (PowerStates)value;
            }
        }

        /// <summary>
        /// Gets the current power auto-exec state. Value of -1 implies global state across all robots, 0 NEST, 1..N robots.
        /// </summary>
        public PowerAutoExecStates CurrentPowerAutoExecState
        {
            get
            {
                int value;
                // A failed read gives the state whose value is 0, not an error.
                Handle.ReadDataIDInt(ParameterDatabase.OperationModes_PowerAutoExecuteState, -1, 0, 0, out value);
                return (PowerAutoExecStates)value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the controller power is enabled.
        /// </summary>
        public bool IsPowerEnabled
        {
            get
            {
                PowerAutoExecStates state = this.CurrentPowerAutoExecState;
                // Power counts as on only in these states, and every other state, including
                // unknown values, counts as off. TogglePowerState keeps its own copy of this list,
                // so both must be changed together.
                return state == PowerAutoExecStates.AutoModeWaiting ||
                            state == PowerAutoExecStates.AutoModeRun ||
                            state == PowerAutoExecStates.GPLReady ||
                            state == PowerAutoExecStates.GPLAttached ||
                            state == PowerAutoExecStates.DIOMotionBlocks ||
                            state == PowerAutoExecStates.RobotsHoming ||
                            state == PowerAutoExecStates.VirtualMCPJogMode;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether jog mode is enabled. 
        /// If you want the controller to accept move all robots command, this property must be set to True.
        /// </summary>
        public bool IsJogModeEnabled
        {
            get
            {
                int value;
                if (!Handle.ReadDataIDInt(ParameterDatabase.OperationModes_JogModeEnable, 0, 0, 0, out value))
                {
                    return false;
                }

                // Only the exact value 1 counts as enabled.
                return value == 1;
            }
            set
            {
                string valueToSet = value ? "1" : "0";
                Handle.SetDataID(ParameterDatabase.OperationModes_JogModeEnable, 0, 0, 0, valueToSet);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationInformation"/> class.
        /// </summary>
        /// <param name="handle">The communications handle.</param>
        internal OperationInformation(Communications handle) : base(handle) { }

        /// <summary>
        /// Enables or disables controller power.
        /// </summary>
        /// <param name="enable">True to enable power, False to disable.</param>
        public void SetPowerState(bool enable)
        {
            string valueToSet = enable ? "1" : "0";
            // Unit -1 applies the power change to all robots.
            Handle.SetDataID(ParameterDatabase.OperationModes_PowerEnable, -1, 0, 0, valueToSet);
        }

        /// <summary>
        /// Toggles the power state.
        /// </summary>
        public void TogglePowerState()
        {
            // The state is read and then written in two separate steps, so a change on the
            // controller between them can make the toggle go the wrong way.
            PowerAutoExecStates state = this.CurrentPowerAutoExecState;
            bool enable = state == PowerAutoExecStates.AutoModeWaiting ||
                            state == PowerAutoExecStates.AutoModeRun ||
                            state == PowerAutoExecStates.GPLReady ||
                            state == PowerAutoExecStates.GPLAttached ||
                            state == PowerAutoExecStates.DIOMotionBlocks ||
                            state == PowerAutoExecStates.RobotsHoming ||
                            state == PowerAutoExecStates.VirtualMCPJogMode;

            SetPowerState(!enable);
        }

        /// <summary>
        /// Calibrates this controller. This is equivalent to #PERFORM_HOMING.
        /// </summary>
        public void Calibrate()
        {
            // Unit -1 asks for homing of all robots.
            Handle.SetDataID(ParameterDatabase.OperationModes_PerformHoming, -1, 0, 0, "1");
        }

        /// <summary>
        /// Retrieves current auto execution mode of a single robot.
        /// </summary>
        /// <param name="robotNumber">Number of a robot.</param>
        /// <returns>Auto execute mode.</returns>
        public PowerAutoExecStates ReadPowerAutoExecState(int robotNumber)
        {
            int value;
            // As with the global state, a failed read is ignored and gives the state whose value
            // is 0.
            Handle.ReadDataIDInt(ParameterDatabase.OperationModes_PowerAutoExecuteState, robotNumber, 0, 0, out value);
            return (PowerAutoExecStates)value;
        }
    }
}
