/*
 * Generates code that reads one or more digital signals, joins them with And, and assigns the
 * result to an Integer variable tied to the statement's Value output.
 */
namespace Ralvenia.Common.Code.Statements.Standard.IO.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Util;

    public class ReadSignalGenerator : StatementGeneratorBase
    {
        public ReadSignalGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            const string resultTokenName = "@VALUE@";

            StatementInstance instance = segment.StatementInstance;
            //assemble the signal logic
            string signals = string.Empty;
            int[] signalIds = instance.GetInputArgument<int[]>("Signals");
            for (int s = 0; s < signalIds.Length; s++)
            {
                int signalID = signalIds[s];
                //ignore 0 as it is used as a 'do nothing'
                if (s > 0 && signalID == 0)
                    continue;

                // The separator depends on the loop position, not on whether earlier entries were
                // written, which is why position 0 is never skipped.
                if (s > 0)
                    signals += " And ";

                signals = $"{signals}Signal.DIO({StringUtils.ToString(signalID)})";
            }

            OutputArgumentInstance outputInstance = instance.FindOutputArgument("Value");
            // Registers the token with base name "value", bound to the output identifier wrapped
            // as ^{identifier}^. An identifier X gives "^{X}^". The two lines below use only the
            // token.
            segment.AddVariable(resultTokenName, "value", $"^{{{outputInstance.Identifier}}}^");

            segment.Lines.Add($"Dim {resultTokenName} As Integer");
            // An empty Signals array leaves nothing to the right of the equals sign.
            segment.Lines.Add($"{resultTokenName} = {signals}");
        }
    }
}
