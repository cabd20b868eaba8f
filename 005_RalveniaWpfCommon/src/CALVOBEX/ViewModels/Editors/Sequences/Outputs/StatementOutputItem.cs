using Ralvenia.Common.Code.Statements.Instances;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences.Outputs
{
    /// <summary>
    /// One output of one statement line, as offered when linking an input to an output.
    /// </summary>
    public class StatementOutputItem
    {
        public StatementInstanceItem Statement { get; private set; }
        public OutputArgumentInstanceItem Output { get; private set; }

        /// <summary>
        /// "line: statement - output", e.g. "3: Read Position - Location".
        /// </summary>
        public string DisplayText => Statement.LineNumber + ": " + Statement.DisplayName + " - " + Output.OutputDefinition.DisplayName;

        public StatementOutputItem(StatementInstanceItem statement, OutputArgumentInstanceItem output)
        {
            Statement = statement;
            Output = output;
        }

        /// <summary>
        /// A new link from an input argument to this output.
        /// </summary>
        public OutputArgumentReference CreateReference()
        {
            return Statement.Instance.CreateOutputArgumentReference(Output.OutputInstance.OutputIdentifier);
        }
    }
}
