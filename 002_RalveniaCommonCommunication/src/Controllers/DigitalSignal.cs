using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// A digital input, output or soft signal of the controller. CurrentValue is 1 for on, 0 for
    /// off and negative when the signal is not configured.
    /// </summary>
    public class DigitalSignal : NotifierBase
    {
        private int currentValue;

        public int Number { get; private set; }

        public int CurrentValue
        {
            get { return this.currentValue; }
            set
            {
                if (this.UpdateValue(value, ref this.currentValue, "CurrentValue"))
                {
                    this.OnPropertyChanged("IsOn");
                    this.OnPropertyChanged("IsConfigured");
                }
            }
        }

        public bool IsOn => this.currentValue > 0;

        public bool IsConfigured => this.currentValue >= 0;

        public DigitalSignal(int number, int currentValue)
        {
            this.Number = number;
            this.currentValue = currentValue;
        }
    }

    /// <summary>
    /// An analog input or output channel (0 based index) and its value.
    /// </summary>
    public class AnalogSignal : NotifierBase
    {
        private float currentValue;

        public int Index { get; private set; }

        public float CurrentValue
        {
            get { return this.currentValue; }
            set { this.UpdateValue(value, ref this.currentValue, "CurrentValue"); }
        }

        public AnalogSignal(int index, float currentValue)
        {
            this.Index = index;
            this.currentValue = currentValue;
        }
    }
}
