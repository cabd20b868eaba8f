using System;
using System.Windows.Media;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
    /// <summary>
    /// One data type of a data log as listed beside the plot: its colour, whether its series is
    /// shown, the value under the tracker and its cached frequency plot.
    /// </summary>
    public class DataTypeItem : NotifierBase
    {
        private Color color;
        private bool isDisplayed;
        private double selectedValue;
        private bool isSelectedValueDisplayed;

        public DataType DataType { get; private set; }

        public Color Color { get => color; set => UpdateValue(value, ref color); }

        public bool IsDisplayed { get => isDisplayed; set => UpdateValue(value, ref isDisplayed); }

        public double SelectedValue { get => selectedValue; set => UpdateValue(value, ref selectedValue); }

        public bool IsSelectedValueDisplayed { get => isSelectedValueDisplayed; set => UpdateValue(value, ref isSelectedValueDisplayed); }

        /// <summary>
        /// The frequency result of this data type, computed on the first request.
        /// </summary>
        public DataLog FFTDataSet { get; set; }

        public DelegateCommand FrequencyPlotCommand { get; private set; }

        public DataTypeItem(DataType dataType, Action<DataTypeItem> frequencyPlotDisplay, Func<bool> canDisplayFrequencyPlot)
        {
            DataType = dataType;
            FrequencyPlotCommand = new DelegateCommand(() => frequencyPlotDisplay(this), canDisplayFrequencyPlot);
        }

        public void UpdateCommandStates()
        {
            FrequencyPlotCommand.RaiseCanExecuteChanged();
        }
    }
}
