using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO
{
    /// <summary>
    /// The digital signals of the IO control manager, wrapped for display. The manager only scans
    /// while an IO display is active.
    /// </summary>
    public class IOState : NotifierBase
    {
        private SelectableDigitalSignal[] digitalInputs = new SelectableDigitalSignal[0];
        private SelectableDigitalSignal[] digitalOutputs = new SelectableDigitalSignal[0];
        private SelectableDigitalSignal[] softSignals = new SelectableDigitalSignal[0];

        public IOControlManager IOManager { get; private set; }

        public SelectableDigitalSignal[] DigitalInputs
        {
            get => digitalInputs;
            private set => UpdateValue(value, ref digitalInputs);
        }

        public SelectableDigitalSignal[] DigitalOutputs
        {
            get => digitalOutputs;
            private set => UpdateValue(value, ref digitalOutputs);
        }

        public SelectableDigitalSignal[] SoftSignals
        {
            get => softSignals;
            private set => UpdateValue(value, ref softSignals);
        }

        public IOState(IOControlManager ioManager)
        {
            IOManager = ioManager;
        }

        /// <summary>
        /// Starts the manager's scans and shows the signals it has read so far.
        /// </summary>
        public void Activate()
        {
            IOManager.PropertyChanged += IOManager_PropertyChanged;
            IOManager.Enable();
            UpdateSignals();
        }

        public void Deactivate()
        {
            IOManager.PropertyChanged -= IOManager_PropertyChanged;
            IOManager.Disable();
        }

        private void IOManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The signal lists are announced once a full scan after (re)connecting is in place.
            if (e.PropertyName == nameof(IOControlManager.ConfiguredDigitalInputs) ||
                e.PropertyName == nameof(IOControlManager.ConfiguredDigitalOutputs) ||
                e.PropertyName == nameof(IOControlManager.SoftSignals))
                UpdateSignals();
        }

        private void UpdateSignals()
        {
            DigitalInputs = Wrap(IOManager.ConfiguredDigitalInputs);
            DigitalOutputs = Wrap(IOManager.ConfiguredDigitalOutputs);
            SoftSignals = Wrap(IOManager.SoftSignals);
        }

        private static SelectableDigitalSignal[] Wrap(DigitalSignal[] signals)
            => signals.Select(s => new SelectableDigitalSignal(s)).ToArray();
    }
}
