/*
 * Turns one logged signal into a frequency analysis. The sample values go through a forward FFT,
 * and their magnitudes are scaled to single-sided amplitudes and rescaled to 0..100. The result is
 * packaged as a derived DataLog with two curves: one covering all frequencies and one with bins
 * below 5 zeroed. The DataLogFFTArguments passed as CommandParameter carries the input log and
 * signal and receives the output in Result. The command is disabled while the working source is
 * running.
 */
using System.Linq;
using System.Numerics;
using MathNet.Numerics.IntegralTransforms;
using Ralvenia.Common.Communication.Managers.DataLogs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Working;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class DataLogFFTCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IWorkingSource workingSource;

        public DataLogFFTCommand(ILanguageService languageService, IWorkingSource workingSource)
        {
            this.languageService = languageService;
            this.workingSource = workingSource;
        }

        protected override bool OnCanExecute()
        {
            return CommandParameter is DataLogFFTArguments && !workingSource.IsRunning;
        }

        protected override void OnExecute()
        {
            if (!(CommandParameter is DataLogFFTArguments dataLogFFTArguments))
                return;

            // Only the Value of each sample is used; sample timing enters solely through the log's
            // SamplingInterval.
            double[] gainData = ComputeGain(dataLogFFTArguments.DataType.Data.Select(d => d.Value).ToArray());
            // The first pass scales gainData in place, so the second pass works on already scaled
            // values; its rescale to 0..100 gives the same result, with bins below 5 zeroed.
            double[] valuesAmplitude = NormalizeData(gainData, dataLogFFTArguments.DataLog.SamplingInterval, false);
            double[] valuesAmplitudeIgnoreLow = NormalizeData(gainData, dataLogFFTArguments.DataLog.SamplingInterval, true);

            // The x values run from 0 to just under 1000 in equal steps whatever the sampling
            // interval; for four amplitudes they are 0, 250, 500 and 750.
            double[] fftDataValues = new double[valuesAmplitude.Length];
            for (int i = 0; i < fftDataValues.Length; i++)
            {
                fftDataValues[i] = 1000.0 * i / fftDataValues.Length;
            }

            DataType dataType1 = new DataType(fftDataValues, valuesAmplitude);
            dataType1.Description = Translate("CALVOBEX_DataLogFFTCommand_AllFrequencies");
            dataType1.CanOperate = false;

            DataType dataType2 = new DataType(fftDataValues, valuesAmplitudeIgnoreLow);
            dataType2.Description = Translate("CALVOBEX_DataLogFFTCommand_IgnoreLowFrequency");
            dataType2.CanOperate = false;

            // The new log is built from the source log and keeps its SourceName, and its comment
            // names the analysed signal.
            DataLog result = new DataLog(dataLogFFTArguments.DataLog, new DataType [] { dataType1, dataType2 });
            result.SourceName = dataLogFFTArguments.DataLog.SourceName;
            result.Comment = $"{Translate("CALVOBEX_DataLogFFTCommand_FrequencyAnalysisFor")} {dataLogFFTArguments.DataType.Description}";
            result.IsDerived = true;

            dataLogFFTArguments.Result = result;
        }

        private double[] NormalizeData(double[] gainData, double samplePeriod, bool ignoreBelowZero)
        {
            int dataLength = gainData.Length;

            // Only the first half of the spectrum is kept, because for real input the second half
            // mirrors the first.
            int halfDataLength = dataLength / 2;
            double[] valuesTime = new double[halfDataLength];
            // This is the bin spacing; for 8 samples at a 0.001 interval, halfDataLength is 4 and
            // frequency = (1/3) * 1000 / 2 ≈ 166.7, so the bins fall at 0, 166.7, 333.3 and 500,
            // which puts the top bin on the Nyquist frequency.
            double frequency = (1 / (halfDataLength - 1.0)) * (1 / samplePeriod) / 2;
            double minValue = double.MaxValue;
            double maxValue = double.MinValue;

            for (int i = 0; i < halfDataLength; i++)
            {
                valuesTime[i] = i * frequency;
                // Zeroed bins still count toward the min and max below, so minValue is 0 whenever
                // any bin is zeroed.
                if (valuesTime[i] < 5 & ignoreBelowZero)
                {
                    gainData[i] = 0;
                }
                else
                {
                    // Multiplying by 2/N turns an unscaled FFT magnitude into a single-sided
                    // amplitude.
                    gainData[i] *= 2.0 / dataLength;
                }

                if (minValue > gainData[i])
                    minValue = gainData[i];
                if (maxValue < gainData[i])
                    maxValue = gainData[i];
            }

            var valuesAmplitude = new System.Collections.Generic.List<double>();
            
            double distance = maxValue - minValue;
            // A flat spectrum, where max equals min, returns an empty array and leaves that curve
            // empty; on the first call it also leaves the x values empty.
            if (distance != 0)
            {
                for (int i = 0; i < halfDataLength; i++)
                {
                    // This is a linear rescale in which the smallest bin maps to 0 and the largest
                    // to 100.
                    double value = 100 * (gainData[i] - minValue) / distance;
                    valuesAmplitude.Add(value);
                }
            }

            return valuesAmplitude.ToArray();
        }

        private static double[] ComputeGain(double[] data)
        {
            Complex[] complexData = new Complex[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                complexData[i] = new Complex(data[i], 0);
            }

            // The Matlab options leave the forward transform unscaled, so magnitudes grow with the
            // sample count until NormalizeData divides by it.
            Fourier.Forward(complexData, FourierOptions.Matlab);

            double[] gainData = new double[complexData.Length];
            for (int i = 0; i < complexData.Length; i++)
            {
                gainData[i] = complexData[i].Magnitude;
            }

            return gainData;
        }

        private string Translate(string key)
        {
            return languageService.GetLanguageText(key);
        }
    }
}
