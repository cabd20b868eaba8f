/*
 * Defines the read-signal statement, which takes an array of signal numbers and produces a Value
 * output, and shows the numbers as a comma-joined list. ReadSignalGenerator reads "Signals" and
 * "Value" as literal strings rather than through these constants, so the two must change together.
 */
namespace Ralvenia.Common.Code.Statements.Standard.IO
{
    using System.Linq;
    using System.Collections.Generic;
    using Common.Code.DataTypes.Sequence.States;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Code.Statements.Registry;
    using Common.Core.Language;

    public class ReadSignalStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_ReadSignal";
        public const string Argument_Signals = "Signals";
        public const string Output_Value = "Value";

        public ReadSignalStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_ReadSignalStatement_DisplayName", "Code_ReadSignalStatement_Description")
        {
            Category = Translate("Code_StatementCategory_IO");

            //Define arguments
            AddInputArgument<int[]>(Argument_Signals, "Code_ReadSignalStatement_Argument_Signals", "Code_InputArgumentCategory_Configuration", true).EditContext = "InputArraySignal";
            // Any change to this output's identifier or type must stay in step with
            // ReadSignalGenerator, which declares the matching variable itself.
            AddOutputArgument<double>(Output_Value, "Code_ReadSignalStatement_Output_Value");
        }

        /// <summary>
        /// Return the arguments as a human readable string
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // Each number is formatted with ToString and joined by commas without spaces: [3,-5,0]
            // shows "3,-5,0", with zeros and negatives kept as stored.
            IEnumerable<string> items = instance.GetInputArgument<int[]>(Argument_Signals)
                .Select(s => s.ToString());
            return string.Join(",", items);
        }
    }
}
