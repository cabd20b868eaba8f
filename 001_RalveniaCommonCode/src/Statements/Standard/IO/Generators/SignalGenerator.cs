/*
 * Generates code that sets digital outputs and, on request, waits for input signals. Each nonzero
 * entry of Signals becomes one assignment: the sign of the entry picks True or False and its
 * magnitude picks the channel. When CheckForSignals is true, WriteSignalArray declares and fills
 * an array variable from CheckSignals. An IO_WaitSignals call then follows, using that array
 * together with the Timeout and ErrorCode values.
 */
namespace Ralvenia.Common.Code.Statements.Standard.IO.Generators
{
    using System;
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Util;

    public class SignalGenerator : StatementGeneratorBase
    {
        public SignalGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            int[] signals = instance.GetInputArgument<int[]>("Signals");
            //generate set signals
            foreach (int signal in signals)
            {
                //ignore 0 as it is used as a 'do nothing'
                if (signal == 0)
                    continue;

                // -12 gives "Signal.DIO(12) = False" and 12 gives "Signal.DIO(12) = True".
                // Math.Abs throws OverflowException for int.MinValue.
                string signalValue = signal >= 0 ? "True" : "False";
                string signalDIO = StringUtils.ToString(Math.Abs(signal));
                segment.Lines.Add($"Signal.DIO({signalDIO}) = {signalValue}");
            }

            //wait for ack
            if (instance.GetInputArgument<bool>("CheckForSignals"))
            {
                segment.Lines.Add(""); // Empty Line for readability

                //generate checkSignals
                int[] checkSignals = instance.GetInputArgument<int[]>("CheckSignals");
                const string checkSignalsToken = "@CHECK_SIGNALS@";
                // CheckSignals entries are written as stored, with no filtering of zeros or
                // negatives, unlike the Signals loop above.
                WriteSignalArray(segment, "checkSignals", checkSignalsToken, checkSignals);

                string timeoutValueType = GetArgumentValueType(instance, "Timeout");
                string errorCodeValueType = GetArgumentValueType(instance, "ErrorCode");

                // The second argument is the literal False. WaitSignalGenerator passes its
                // Indefinite flag in this position, so this wait is never indefinite.
                segment.Lines.Add($"IO_WaitSignals({checkSignalsToken}, False, {timeoutValueType}, {errorCodeValueType})");
            }
        }

        /// <summary>
        /// Write the given signal IDs into a gpl array variable
        /// </summary>
        private void WriteSignalArray(GplCodeSegment segment, string baseName, string tokenName, int[] signals)
        {
            // The token is registered with an empty third argument, unlike the output-bound tokens
            // in the other generators.
            segment.AddVariable(tokenName, baseName, "");

            // The bound written is the last index: 3 signals give "Dim @CHECK_SIGNALS@(2) As
            // Integer", and an empty array gives -1.
            string signalIndex = StringUtils.ToString(signals.Length - 1);
            segment.Lines.Add($"Dim {tokenName}({signalIndex}) As Integer");

            for (int c = 0; c < signals.Length; c++)
            {
                string index = StringUtils.ToString(c);
                string value = StringUtils.ToString(signals[c]);
                segment.Lines.Add($"{tokenName}({index}) = {value}");
            }
        }
    }
}
