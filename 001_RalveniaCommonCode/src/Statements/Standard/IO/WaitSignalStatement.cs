/*
 * Defines the wait-for-signals statement, with check signals, an Indefinite flag, a timeout and an
 * error code. The Indefinite flag controls whether Timeout and ErrorCode are visible, and the
 * display text lists only the check signals. WaitSignalGenerator reads these arguments by the same
 * literal names and always emits all four of them. GetResources ties each instance to
 * SignalResource.
 */
namespace Ralvenia.Common.Code.Statements.Standard.IO
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Common.Code.DataTypes.Sequence.States;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Code.Statements.Registry;
    using Common.Core.Language;
    using Common.Code.Statements.Standard.IO.Resources;

    public class WaitSignalStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_WaitSignal";
        public const string Argument_CheckSignals = "CheckSignals";
        public const string Argument_Timeout = "Timeout";
        public const string Argument_ErrorCode = "ErrorCode";
        public const string Argument_Indefinite = "Indefinite";

        public WaitSignalStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_WaitSignalStatement_DisplayName", "Code_WaitSignalStatement_Description")
        {
            Category = Translate("Code_StatementCategory_IO");

            //Define arguments
            AddInputArgument<int[]>(Argument_CheckSignals, "Code_WaitSignalStatement_Argument_CheckSignals", "Code_InputArgumentCategory_Configuration", true).EditContext = "InputArraySignal";
            AddInputArgument<bool>(Argument_Indefinite, "Code_WaitSignalStatement_Argument_Indefinite", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<int>(Argument_Timeout, "Code_WaitSignalStatement_Argument_Timeout", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<int>(Argument_ErrorCode, "Code_WaitSignalStatement_Argument_ErrorCode", "Code_InputArgumentCategory_Configuration", true);
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Read once before the switch, although only the Timeout and ErrorCode cases use it.
            bool indefinite = instance.GetInputArgument<bool>(Argument_Indefinite);
            switch (argumentIdentifier)
            {
                case Argument_CheckSignals:
                case Argument_Indefinite:
                    // The check signals and the flag itself stay visible, so the user can always
                    // turn the timeout group back on.
                    return true;
                case Argument_Timeout:
                case Argument_ErrorCode:
                    // Hidden while waiting indefinitely. Their stored values are still passed by
                    // WaitSignalGenerator.
                    return !indefinite;
                default:
                    // Any identifier not listed here is hidden.
                    return false;
            }
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            string text = string.Empty;

            IEnumerable<string> items = instance.GetInputArgument<int[]>(Argument_CheckSignals)
                .Select(s => s.ToString());
            string check = string.Join(",", items);
            
            // Because text starts empty, the result is just the formatted template. Indefinite,
            // Timeout and ErrorCode never appear in it: [2,3] inserts only "2,3".
            text += string.Format(Translate("Code_WaitSignalStatement_WaitFor"), check);

            return text;
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { SignalResource.ResourceIdentifier };
        }
    }
}
