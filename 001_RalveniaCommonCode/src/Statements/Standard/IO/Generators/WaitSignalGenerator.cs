/*
 * Generates code that waits on a list of input signals. It declares and fills an array variable
 * from CheckSignals, then emits an IO_WaitSignals call with the array, the Indefinite flag and the
 * Timeout and ErrorCode values.
 */
namespace Ralvenia.Common.Code.Statements.Standard.IO.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Util;

    public class WaitSignalGenerator : StatementGeneratorBase
    {
        public WaitSignalGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            //generate checkSignals
            int[] checkSignals = instance.GetInputArgument<int[]>("CheckSignals");
            const string checkSignalsToken = "@CHECK_SIGNALS@";
            segment.AddVariable(checkSignalsToken, "checkSignals", "");

            // The bound written is the element count, not the last index as in SignalGenerator.
            // Three signals give "Dim @CHECK_SIGNALS@(3) As Integer", with assignments only to
            // indexes 0 to 2.
            string checkSignalsArgumentCount = StringUtils.ToString(checkSignals.Length);
            segment.Lines.Add($"Dim {checkSignalsToken}({checkSignalsArgumentCount}) As Integer");

            for (int c = 0; c < checkSignals.Length; c++)
            {
                string checkSignalIndex = StringUtils.ToString(c);
                string checkSignalValue = StringUtils.ToString(checkSignals[c]);
                segment.Lines.Add($"{checkSignalsToken}({checkSignalIndex}) = {checkSignalValue}");
            }

            string timeoutValueType = GetArgumentValueType(instance, "Timeout");
            string errorCodeValueType = GetArgumentValueType(instance, "ErrorCode");

            bool indefinite = instance.GetInputArgument<bool>("Indefinite");
            // The Timeout and ErrorCode texts are always included, even when Indefinite is true
            // and the statement hides those arguments in the editor.
            segment.Lines.Add($"IO_WaitSignals({checkSignalsToken}, {StringUtils.ToString(indefinite)}, {timeoutValueType}, {errorCodeValueType})");
        }
    }
}
