using System.ComponentModel;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.IO
{
    /// <summary>
    /// A digital signal as shown in the IO display, with its selection and force state.
    /// </summary>
    public class SelectableDigitalSignal : NotifierBase
    {
        private bool isSelected;
        private bool isForcedOn;
        private bool isForcedOff;

        public DigitalSignal Signal { get; private set; }
        public int Number => Signal.Number;
        public bool IsOn => Signal.IsOn;

        public bool IsSelected
        {
            get => isSelected;
            set => UpdateValue(value, ref isSelected);
        }

        public bool IsForcedOn
        {
            get => isForcedOn;
            set => UpdateValue(value, ref isForcedOn);
        }

        public bool IsForcedOff
        {
            get => isForcedOff;
            set => UpdateValue(value, ref isForcedOff);
        }

        public SelectableDigitalSignal(DigitalSignal signal)
        {
            Signal = signal;
            // The controller updates the signal objects in place, so value changes are passed on.
            Signal.PropertyChanged += Signal_PropertyChanged;
        }

        private void Signal_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DigitalSignal.IsOn))
                OnPropertyChanged(nameof(IsOn));
        }
    }
}
