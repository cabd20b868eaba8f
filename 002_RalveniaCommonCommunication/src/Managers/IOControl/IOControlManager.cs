/*
 * Mirrors the controller's digital, analog and soft I/O signals and sends force commands. While
 * running, a BackgroundMonitor calls UpdateStatus on a 250 interval. The first scan after each
 * start reads the full signal sets into local lists and per-block maps. Later scans hand those
 * same held collections back to the controller's Update methods. ChangeState starts the monitor on
 * connect or enable. On disconnect or disable it stops the monitor and empties every collection.
 * lockObject guards all collections, which the scan, the getters and the force actions all touch.
 * Each getter returns a copy taken under the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.IOControl
{
    public class IOControlManager: ManagerControllerBase
    {
        public event EventHandler ScanCompleted;

        /// <summary>
        /// Guards softSignals, both digital maps and both analog lists; controller reads and
        /// updates are done outside it where the code allows.
        /// </summary>
        private readonly object lockObject;
        private readonly BackgroundMonitor backgroundMonitor;
        private readonly List<DigitalSignal> softSignals;
        /// <summary>
        /// Keyed by block number; each value is the list of outputs read for that block and is
        /// replaced whole by ReadDigitalSignals.
        /// </summary>
        private readonly Dictionary<int, List<DigitalSignal>> digitalOutputMap;
        private readonly Dictionary<int, List<DigitalSignal>> digitalInputMap;
        private readonly List<AnalogSignal> analogOutputs;
        private readonly List<AnalogSignal> analogInputs;

        /// <summary>
        /// False until the first full read after a start; ChangeState(true) resets it, so a
        /// reconnect rereads everything.
        /// </summary>
        private bool initialized;

        public DigitalSignal[] SoftSignals
        {
            get 
            { 
                lock(lockObject)
                { 
                    return softSignals.ToArray();
                }
            }

            private set
            {
                lock(lockObject)
                {
                    UpdateList(value, softSignals, "SoftSignals");
                }
            }
        }

        public DigitalSignal[] DigitalOutputs
        {
            get
            {
                // Concatenates the per-block lists into a new list under the lock; the order
                // follows the dictionary's enumeration.
                List<DigitalSignal> signals = new List<DigitalSignal>();

                lock (lockObject)
                {
                    foreach (List<DigitalSignal> partialSignals in digitalOutputMap.Values)
                    {
                        signals.AddRange(partialSignals);
                    }
                }

                return signals.ToArray();
            }
        }

        public DigitalSignal[] ConfiguredDigitalOutputs
        {
            // Built fresh on each call from DigitalOutputs, keeping only signals whose
            // IsConfigured is true.
            get { return DigitalOutputs.Where(s => s.IsConfigured).ToArray(); }
        }
        
        public DigitalSignal[] DigitalInputs
        {
            get
            {
                List<DigitalSignal> signals = new List<DigitalSignal>();

                lock (lockObject)
                {
                    foreach (List<DigitalSignal> partialSignals in digitalInputMap.Values)
                    {
                        signals.AddRange(partialSignals);
                    }
                }

                return signals.ToArray();
            }
        }

        public DigitalSignal[] ConfiguredDigitalInputs
        {
            get { return DigitalInputs.Where(s => s.IsConfigured).ToArray(); }
        }
        
        public AnalogSignal[] AnalogOutputs
        {
            get 
            { 
                lock(lockObject)
                {
                    return analogOutputs.ToArray(); 
                } 
            }

            private set
            {
                lock (lockObject)
                {
                    UpdateList(value, analogOutputs, "AnalogOutputs");
                }
            }
        }

        public AnalogSignal[] AnalogInputs
        {
            get
            {
                lock (lockObject)
                {
                    return analogInputs.ToArray();
                }
            }

            private set
            {
                lock (lockObject)
                {
                    UpdateList(value, analogInputs, "AnalogInputs");
                }
            }
        }


        public IOControlManager(ILanguageService languageService, ILogService logService, ControllerHelper controller )
            : base(languageService, logService, controller, "IOControlManager", false)
        {
            lockObject = new object();

            softSignals = new List<DigitalSignal>();
            digitalOutputMap = new Dictionary<int, List<DigitalSignal>>();
            digitalInputMap = new Dictionary<int, List<DigitalSignal>>();
            analogOutputs = new List<AnalogSignal>();
            analogInputs = new List<AnalogSignal>();

            backgroundMonitor = new BackgroundMonitor(logService, UpdateStatus);
            // Scan period; UpdateStatus runs on this interval once Start is called.
            backgroundMonitor.Interval = 250;

            // Allows pausing; UpdateStatus returns early while IsPaused is set.
            CanPause = true;
        }

        public void ForceSignal(int signalNumber, bool status)
        {
            Action action = new Action(() =>
            {
                Controller.DigitalIOInfo.ForceSignal(signalNumber, status);
                backgroundMonitor.Refresh();
            });

            this.BeginInvoke(action);
        }

        public void ChangeSignalState(int signalNumber, bool status)
        {
            Action action = new Action(() =>
            {
                // Differs from ForceSignal only by the ClearSignalForce that follows straight
                // away.
                Controller.DigitalIOInfo.ForceSignal(signalNumber, status);
                Controller.DigitalIOInfo.ClearSignalForce(signalNumber);
                backgroundMonitor.Refresh();
            });

            this.BeginInvoke(action);
        }

        public void ClearSignalForce(int signalNumber)
        {
            Action action = new Action(() =>
            {
                Controller.DigitalIOInfo.ClearSignalForce(signalNumber);
                backgroundMonitor.Refresh();
            });

            this.BeginInvoke(action);
        }

        /// <summary>
        /// Forces a reset of all the signals that are of the same type
        /// as they are identified in the given signal.
        /// </summary>
        /// <param name="signal">represents a signal whose type will be analyzed to clear all the forced signals of the same type.</param>
        public void ClearSignalsOfType(DigitalSignal signal)
        {
            Action action = new Action(() =>
            {
                DigitalSignal[] signals = null;
                // Snapshots are taken once, so the Contains checks and the clearing loop all work
                // on the same arrays.
                DigitalSignal[] configuredInputs = ConfiguredDigitalInputs;
                DigitalSignal[] configuredOutputs = ConfiguredDigitalOutputs;
                DigitalSignal[] configuredSoftSignals = SoftSignals;

                // The checks run in order and a later match overwrites an earlier one: a signal
                // found in both inputs and soft signals clears the soft signals. Only configured
                // inputs and outputs count, while soft signals are taken unfiltered.
                if (configuredInputs.Contains(signal))
                {
                    signals = configuredInputs;
                }

                if (configuredOutputs.Contains(signal))
                {
                    signals = configuredOutputs;
                }

                if (configuredSoftSignals.Contains(signal))
                {
                    signals = configuredSoftSignals;
                }

                // A signal that is in none of the groups ends the action without clearing or
                // refreshing anything.
                if (signals == null) return;

                // Every signal of the chosen group gets ClearSignalForce, whether it was forced or
                // not.
                foreach(DigitalSignal auxSignal in signals)
                {
                    Controller.DigitalIOInfo.ClearSignalForce(auxSignal.Number);
                }

                backgroundMonitor.Refresh();
            });

            this.BeginInvoke(action);
        }
        
        #region ManagerControllerBase overrides

        protected override void OnEnable()
        {
            Controller.ConnectionStateChanged += Controller_ConnectionStateChanged;
            // Starts scanning at once only if already connected; otherwise the connection event
            // starts it later.
            if (Controller.IsActive)
            {
                ChangeState(true);
            }
        }

        protected override void OnDisable()
        {
            Controller.ConnectionStateChanged -= Controller_ConnectionStateChanged;
            // Disable always stops and clears, whether connected or not.
            ChangeState(false);
        }

        #endregion

        private void UpdateStatus()
        {
            // Inactive or paused scans return before OnScanCompleted, so ScanCompleted fires only
            // for scans that ran.
            if (!Controller.IsActive || IsPaused) return;

            if(!initialized)
            {
                // First pass: read everything. The nine block numbers here must match those in the
                // update branch. A block read here but left out below is never updated, and a
                // block updated below but never read is skipped because its map entry is missing.
                AnalogOutputs = Controller.DigitalIOInfo.ReadAnalogOutputs();
                AnalogInputs = Controller.DigitalIOInfo.ReadAnalogInputs();

                ReadDigitalSignals(1);
                ReadDigitalSignals(21);
                ReadDigitalSignals(2000);
                ReadDigitalSignals(3000);
                ReadDigitalSignals(4000);
                ReadDigitalSignals(5000);
                ReadDigitalSignals(6000);
                ReadDigitalSignals(7000);
                ReadDigitalSignals(8000);

                SoftSignals = Controller.DigitalIOInfo.ReadSoftSignals();
                
                // The digital maps are filled directly rather than through a property setter, so
                // the configured lists are announced explicitly.
                OnPropertyChanged("ConfiguredDigitalOutputs");
                OnPropertyChanged("ConfiguredDigitalInputs");

                initialized = true;
            }
            else
            {
                // Later passes give the held signals back to the controller's Update calls instead
                // of rereading them. The soft and analog getters pass arrays copied from the held
                // lists under the lock.
                Controller.DigitalIOInfo.UpdateSoftSignals(SoftSignals);
                Controller.DigitalIOInfo.UpdateAnalogOutputs(AnalogOutputs);
                Controller.DigitalIOInfo.UpdateAnalogInputs(AnalogInputs);

                UpdateDigitalSignals(1);
                UpdateDigitalSignals(21);
                UpdateDigitalSignals(2000);
                UpdateDigitalSignals(3000);
                UpdateDigitalSignals(4000);
                UpdateDigitalSignals(5000);
                UpdateDigitalSignals(6000);
                UpdateDigitalSignals(7000);
                UpdateDigitalSignals(8000);
            }

            OnScanCompleted();
        }

        private void OnScanCompleted()
        {
            if (ScanCompleted != null)
            {
                ScanCompleted(this, EventArgs.Empty);
            }
        }

        private void ReadDigitalSignals(int block)
        {
            // Both reads finish before the lock is taken, so controller calls never run while
            // lockObject is held.
            DigitalSignal[] partialOutputs = Controller.DigitalIOInfo.ReadDigitalOutputs(block);
            DigitalSignal[] partialInputs = Controller.DigitalIOInfo.ReadDigitalInputs(block);

            lock(lockObject)
            {
                // Removed before Add because Dictionary.Add throws on an existing key; this lets a
                // reread replace the block.
                if (digitalOutputMap.ContainsKey(block))
                {
                    digitalOutputMap.Remove(block);
                }

                if (digitalInputMap.ContainsKey(block))
                {
                    digitalInputMap.Remove(block);
                }

                digitalOutputMap.Add(block, partialOutputs.ToList());
                digitalInputMap.Add(block, partialInputs.ToList());
            }
        }

        private void UpdateDigitalSignals(int block)
        {
            List<DigitalSignal> partialOutputs;
            List<DigitalSignal> partialInputs;

            lock (lockObject)
            {
                // Only the list references are taken under the lock; the controller updates below
                // run outside it.
                partialOutputs = digitalOutputMap.ContainsKey(block) ? digitalOutputMap[block] : null;
                partialInputs = digitalInputMap.ContainsKey(block) ? digitalInputMap[block] : null;
            }

            if (partialOutputs != null)
            {
                // A block with no configured signal is not sent to the controller, and a block
                // missing from the map is skipped.
                if (partialOutputs.Any(s => s.IsConfigured))
                {
                    Controller.DigitalIOInfo.UpdateDigitalOutputs(block, partialOutputs);
                }
            }

            if (partialInputs != null)
            {
                if (partialInputs.Any(s => s.IsConfigured))
                {
                    Controller.DigitalIOInfo.UpdateDigitalInputs(block, partialInputs);
                }
            }
        }
        

        private void Controller_ConnectionStateChanged(bool enabled)
        {
            // Connection changes drive the same start and stop path as enable and disable.
            ChangeState(enabled);
        }

        private void ChangeState(bool enabled)
        {
            if (enabled)
            {
                // Reset before starting so the first scan does a full read.
                initialized = false;
                backgroundMonitor.Start();
            }
            else
            {
                backgroundMonitor.Stop();
                // These setters take the lock themselves, so they run before the block that clears
                // the maps rather than inside it.
                AnalogOutputs = new AnalogSignal[] { };
                AnalogInputs = new AnalogSignal[] { };
                SoftSignals = new DigitalSignal[] { };

                lock(lockObject)
                {
                    digitalOutputMap.Clear();
                    digitalInputMap.Clear();
                }

                // All four digital views are announced because the maps were cleared directly
                // rather than through setters.
                OnPropertyChanged("DigitalOutputs");
                OnPropertyChanged("DigitalInputs");
                OnPropertyChanged("ConfiguredDigitalOutputs");
                OnPropertyChanged("ConfiguredDigitalInputs");
            }
        }
    }
}
