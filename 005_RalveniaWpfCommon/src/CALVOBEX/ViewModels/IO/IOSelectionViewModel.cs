using System;
using System.ComponentModel;
using System.Linq;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers.IOControl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO
{
    /// <summary>
    /// Picks one or several digital signals: the configured outputs only, or all configured
    /// inputs, outputs and soft signals. In single mode, selecting a signal clears the others.
    /// </summary>
    public class IOSelectionViewModel : ViewModelBase
    {
        /// <summary>
        /// Stops the handler from re-entering while it clears the other signals. Without it, each
        /// cleared signal would raise CurrentSelection and the Accept check once more.
        /// </summary>
        private bool isUpdating;

        public bool AllowMultiple { get; private set; }

        public bool IsOutput { get; private set; }

        public SelectableDigitalSignal[] Signals { get; private set; }

        /// <summary>Numbers of the selected signals, in list order.</summary>
        public int[] CurrentSelection => Signals.Where(s => s.IsSelected).Select(s => s.Number).ToArray();

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> SelectionMode { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public IOSelectionViewModel(ILanguageService languageService, ILogService logService, IOControlManager ioControlManager,
            bool allowMultiple, bool isOutput, int[] currentSelection)
            : base(languageService, logService)
        {
            AllowMultiple = allowMultiple;
            IsOutput = isOutput;

            // This order (inputs, then outputs, then soft signals) is the order CurrentSelection
            // returns numbers in.
            DigitalSignal[] signals = isOutput
                ? ioControlManager.ConfiguredDigitalOutputs
                : ioControlManager.ConfiguredDigitalInputs.Concat(ioControlManager.ConfiguredDigitalOutputs).Concat(ioControlManager.SoftSignals).ToArray();
            Signals = signals.Select(s => new SelectableDigitalSignal(s)).ToArray();

            int[] selected = currentSelection ?? new int[0];
            foreach (var signal in Signals)
            {
                // In single mode only the first listed signal whose number is in currentSelection
                // starts selected, and later matches stay clear. In multiple mode a number listed
                // twice is selected twice.
                signal.IsSelected = selected.Contains(signal.Number) && (allowMultiple || !Signals.Any(o => o != signal && o.IsSelected));
                // Subscribed only after the start value is set, so setting up the selection does
                // not run the handler.
                signal.PropertyChanged += Signal_PropertyChanged;
            }

            // Single mode needs exactly one selected signal. Multiple mode accepts any count,
            // including none.
            AcceptCommand = new DelegateCommand(() => SelectionMode?.Invoke(true), () => AllowMultiple || CurrentSelection.Length == 1);
            CancelCommand = new DelegateCommand(() => SelectionMode?.Invoke(false));
        }

        private void Signal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(SelectableDigitalSignal.IsSelected) || isUpdating)
                return;

            var changed = (SelectableDigitalSignal)sender;
            // Deselecting, or any change in multiple mode, leaves the other signals alone.
            if (!AllowMultiple && changed.IsSelected)
            {
                isUpdating = true;
                foreach (var other in Signals.Where(s => s != changed))
                    other.IsSelected = false;
                isUpdating = false;
            }

            OnPropertyChanged(nameof(CurrentSelection));
            AcceptCommand.RaiseCanExecuteChanged();
        }
    }
}
