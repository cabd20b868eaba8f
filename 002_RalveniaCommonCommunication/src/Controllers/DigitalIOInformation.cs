using Ralvenia.Common.Communication.Protocols.GplComm;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Provides information about digital and analog I/O.
    /// </summary>
    public class DigitalIOInformation : InformationBase
    {
        /// <summary>
        /// Corresponds to int32LocalSignals.
        /// </summary>
        public const int LOCAL_SIGNALS = 1;

        /// <summary>
        /// Corresponds to int32NetIOASignals.
        /// </summary>
        public const int EIP_SIGNALS = 21;

        /// <summary>
        /// Corresponds to int32NetIOBSignals.
        /// </summary>
        public const int NETWORK_2_SIGNALS = 2000;

        /// <summary>
        /// Corresponds to int32NetIOCSignals.
        /// </summary>
        public const int NETWORK_3_SIGNALS = 3000;

        /// <summary>
        /// Corresponds to int32NetIODSignals.
        /// </summary>
        public const int NETWORK_4_SIGNALS = 4000;

        /// <summary>
        /// Corresponds to int32NetIOESignals.
        /// </summary>
        public const int NETWORK_5_SIGNALS = 5000;

        /// <summary>
        /// Corresponds to int32NetIOFSignals.
        /// </summary>
        public const int NETWORK_6_SIGNALS = 6000;

        /// <summary>
        /// Corresponds to int32NetIOGSignals.
        /// </summary>
        public const int NETWORK_7_SIGNALS = 7000;

        /// <summary>
        /// Corresponds to int32NetIOHSignals.
        /// </summary>
        public const int NETWORK_8_SIGNALS = 8000;

        // Controller has 4 analog inputs and 6 analog outputs.
        private const int NumberOfAnalogInputs = 4;
        /// <summary>
        /// These counts are upper bounds for the analog read loops. Reading stops early at the
        /// first index that fails.
        /// </summary>
        private const int NumberOfAnalogOutputs = 6;

        internal DigitalIOInformation(Communications handle) : base(handle)
        {
        }

        /// <summary>
        /// Reads all soft signals configured in this controller.
        /// </summary>
        /// <returns>An array of <see cref="DigitalSignal"/>s. Returns null if none.</returns>
        public DigitalSignal[] ReadSoftSignals()
        {
            DigitalSignal[] signals;
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.DigitalIO_SoftDIOSignals, 0, 0, 0);
            // Soft signals are numbered starting at 20001.
            DecodeUtils.DecodeSignals(data.objDataValue, 20001, out signals);
            return signals;
        }

        /// <summary>
        /// Reads soft signals from controller and updates their value in a given list.
        /// List can be replaced or given signals objects can be updated! 
        /// </summary>
        /// <param name="signalsToUpdate">List of signals that should be updated.</param>
        public void UpdateSoftSignals(IList<DigitalSignal> signalsToUpdate)
        {
            DigitalSignal[] signals;
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.DigitalIO_SoftDIOSignals, 0, 0, 0);
            if (!data.objIsValid)
            {
                return;
            }
            DecodeUtils.DecodeSignals(data.objDataValue, 20001, out signals);
            UpdateSignals(signalsToUpdate, signals);
        }

        /// <summary>
        /// Reads all digital output signals of a certain block.
        /// </summary>
        /// <param name="block">Block to read signals from. Use one of the constants like 'DigitalIOInformation.LOCAL_SIGNALS'.</param>
        /// <returns>An array of <see cref="DigitalSignal"/>s. Returns null if none.</returns>
        public DigitalSignal[] ReadDigitalOutputs(int block)
        {
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.DigitalIO_GenDIOOutputs, block, 0, 0);

            // An invalid reply gives an empty array rather than null.
            if (!data.objIsValid)
            {
                return new DigitalSignal[0];
            }

            // This call throws ArgumentException for an unknown block, but only after the
            // controller has already been queried.
            int startSignal = GetSignalStart(block, true);
            DigitalSignal[] signals;
            DecodeUtils.DecodeSignals(data.objDataValue, startSignal, out signals);

            return signals;
        }

        /// <summary>
        /// Reads digital outputs from controller and updates their value in a given list.
        /// List can be replaced or given signals objects can be updated! 
        /// </summary>
        /// <param name="block">Block to read signals from. Use one of the constants like 'DigitalIOInformation.LOCAL_SIGNALS'.</param>
        /// <param name="signalsToUpdate">List of signals that should be updated.</param>
        public void UpdateDigitalOutputs(int block, IList<DigitalSignal> signalsToUpdate)
        {
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.DigitalIO_GenDIOOutputs, block, 0, 0);

            // An invalid reply leaves the signals unchanged.
            if (!data.objIsValid)
            {
                return;
            }

            int startSignal = GetSignalStart(block, true);

            DigitalSignal[] signals;
            DecodeUtils.DecodeSignals(data.objDataValue, startSignal, out signals);

            UpdateSignals(signalsToUpdate, signals);
        }

        /// <summary>
        /// Reads all digital input signals of a certain block.
        /// </summary>
        /// <param name="block">Block to read signals from. Use one of the constants like 'DigitalIOInformation.LOCAL_SIGNALS'.</param>
        /// <returns>An array of <see cref="DigitalSignal"/>s. Returns null if none.</returns>
        public DigitalSignal[] ReadDigitalInputs(int block)
        {
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.DigitalIO_GenDIOInputs, block, 0, 0);

            if (!data.objIsValid)
            {
                return new DigitalSignal[0];
            }

            int startSignal = GetSignalStart(block, false);
            DigitalSignal[] signals;
            DecodeUtils.DecodeSignals(data.objDataValue, startSignal, out signals);

            return signals;
        }

        /// <summary>
        /// Reads digital input signals from controller and updates their value in a given list.
        /// List can be replaced or given signals objects can be updated! 
        /// </summary>
        /// <param name="block">Block to read signals from. Use one of the constants like 'DigitalIOInformation.LOCAL_SIGNALS'.</param>
        /// <param name="signalsToUpdate">List of signals that should be updated.</param>
        public void UpdateDigitalInputs(int block, IList<DigitalSignal> signalsToUpdate)
        {
            DataIDObj data = Handle.ReadDataID(ParameterDatabase.DigitalIO_GenDIOInputs, block, 0, 0);

            if (!data.objIsValid)
            {
                return;
            }

            int startSignal = GetSignalStart(block, false);

            DigitalSignal[] signals;
            DecodeUtils.DecodeSignals(data.objDataValue, startSignal, out signals);

            UpdateSignals(signalsToUpdate, signals);
        }

        /// <summary>
        /// Reads all analog output signals.
        /// </summary>
        /// <returns>An array of <see cref="AnalogSignal"/>s.</returns>
        public AnalogSignal[] ReadAnalogOutputs()
        {
            List<AnalogSignal> signals = new List<AnalogSignal>();
            for (int i = 0; i < NumberOfAnalogOutputs; ++i) // Controller has 6 analog outputs.
            {
                float result;
                // The array index on the controller starts at 1, while the signal index stored in
                // AnalogSignal starts at 0.
                if (!Handle.ReadDataIDSingle(ParameterDatabase.DigitalIO_GenAIOOutputs, 1, 0, i + 1, out result))
                {
                    // Stopping at the first failure means a gap hides all later channels. The
                    // returned array can then be shorter than the caller's list, so the update is
                    // skipped.
                    break;
                }

                signals.Add(new AnalogSignal(i, result));
            }

            return signals.ToArray();
        }

        /// <summary>
        /// Reads analog outputs from controller and updates their value in a given list.
        /// List can be replaced or given signals objects can be updated! 
        /// </summary>
        /// <param name="signalsToUpdate">List of signals that should be updated.</param>
        public void UpdateAnalogOutputs(IList<AnalogSignal> signalsToUpdate)
        {
            AnalogSignal[] signals = ReadAnalogOutputs();
            UpdateSignals(signalsToUpdate, signals);
        }

        /// <summary>
        /// Reads all analog input signals.
        /// </summary>
        /// <returns>An array of <see cref="AnalogSignal"/>s.</returns>
        public AnalogSignal[] ReadAnalogInputs()
        {
            List<AnalogSignal> signals = new List<AnalogSignal>();
            for (int i = 0; i < NumberOfAnalogInputs; ++i) // Controller has 4 analog inputs.
            {
                float result;
                if (!Handle.ReadDataIDSingle(ParameterDatabase.DigitalIO_GenAIOInputs, 1, 0, i + 1, out result))
                {
                    break;
                }

                signals.Add(new AnalogSignal(i, result));
            }

            return signals.ToArray();
        }

        /// <summary>
        /// Reads analog inputs from controller and updates their value in a given list.
        /// List can be replaced or given signals objects can be updated! 
        /// </summary>
        /// <param name="signalsToUpdate">List of signals that should be updated.</param>
        public void UpdateAnalogInputs(IList<AnalogSignal> signalsToUpdate)
        {
            AnalogSignal[] signals = ReadAnalogInputs();
            UpdateSignals(signalsToUpdate, signals);
        }

        /// <summary>
        /// Sets a signal (DO or soft signal) to 'on' or 'off'.
        /// </summary>
        /// <param name="signalNumber">The signal number.</param>
        /// <param name="status">The status to set.</param>
        public void ForceSignal(int signalNumber, bool status)
        {
            // "1" forces the signal on, "-1" forces it off, and "0" (used by ClearSignalForce)
            // removes the force.
            string value = status ? "1" : "-1";
            // The value is sent as one quoted string of the form "number,state". For example,
            // signal 13 forced on is sent as "13,1".
            string arrayValue = string.Format(CultureInfo.InvariantCulture, "\"{0},{1}\"", signalNumber, value);
            Handle.SetDataID(ParameterDatabase.DigitalIO_ForceDIOOnOrOff, 0, 0, 0, arrayValue);
        }

        /// <summary>
        /// Clears signal override.
        /// </summary>
        /// <param name="signalNumber">The signal number.</param>
        public void ClearSignalForce(int signalNumber)
        {
            string arrayValue = string.Format(CultureInfo.InvariantCulture, "\"{0},0\"", signalNumber);
            Handle.SetDataID(ParameterDatabase.DigitalIO_ForceDIOOnOrOff, 0, 0, 0, arrayValue);
        }

        #region Helpers

        /// <summary>
        /// Updates CurrentValue in list1 with values from list2.
        /// </summary>
        /// <param name="list1">List to update values in.</param>
        /// <param name="list2">List to read values from.</param>
        private void UpdateSignals(IList<DigitalSignal> list1, IList<DigitalSignal> list2)
        {
            // Check for same size lists.
            if (list1.Count != list2.Count)
            {
                // If the counts differ, nothing is updated and no error is raised. Values are
                // matched by position, not by signal number, so both lists must have the same
                // order.
                return;
            }

            // Just copy CurrentValue (don't destroy object references!).
            for (int i = 0; i < list2.Count; ++i)
            {
                // Only the value is copied, so objects the caller already holds keep their
                // identity and see the new value.
                list1[i].CurrentValue = list2[i].CurrentValue;
            }
        }

        /// <summary>
        /// Updates CurrentValue in list1 with values from list2.
        /// </summary>
        /// <param name="list1">List to update values in.</param>
        /// <param name="list2">List to read values from.</param>
        private void UpdateSignals(IList<AnalogSignal> list1, IList<AnalogSignal> list2)
        {
            // Check for same size lists.
            if (list1.Count != list2.Count)
            {
                return;
            }

            // Just copy CurrentValue (don't destroy object references!).
            for (int i = 0; i < list2.Count; ++i)
            {
                list1[i].CurrentValue = list2[i].CurrentValue;
            }
        }

        /// <summary>
        /// Returns the signal number of the first signal in a given block by it's block number.
        /// </summary>
        /// <param name="block">A block number.</param>
        /// <param name="isOutput">True, if the start signal is an output.</param>
        /// <exception cref="ArgumentException">Argument "block" is invalid.</exception>
        /// <returns>The number of the first signal in a given block.</returns>
        private int GetSignalStart(int block, bool isOutput)
        {
            int startSignal = 0;
            // Outputs start at offset 1 and inputs at offset 10001 within a block.
            int outputSoftIOStart = isOutput ? 1 : 10001;
            switch (block)
            {
                case NETWORK_2_SIGNALS:
                case NETWORK_3_SIGNALS:
                case NETWORK_4_SIGNALS:
                case NETWORK_5_SIGNALS:
                case NETWORK_6_SIGNALS:
                case NETWORK_7_SIGNALS:
                case NETWORK_8_SIGNALS:
                    // For example, NETWORK_3_SIGNALS gives 3000*100+1 = 300001 for outputs and
                    // 310001 for inputs.
                    startSignal = block * 100 + outputSoftIOStart;
                    break;
                case LOCAL_SIGNALS:
                    startSignal = outputSoftIOStart;
                    break;
                case EIP_SIGNALS:
                    // Here block minus 1 is used, so EIP_SIGNALS (21) gives 2001 for outputs and
                    // 12001 for inputs.
                    startSignal = (block - 1) * 100 + outputSoftIOStart;
                    break;
                default:
                    throw new ArgumentException("block");
            }

            return startSignal;
        }

        #endregion
    }
}
