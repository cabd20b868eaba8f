/*
 * Defines the set-signal statement. It takes the signals to assert and, optionally, a wait for
 * check signals with a timeout and error code. Editor visibility of the wait arguments follows the
 * CheckForSignals flag, and the display text adds a wait clause only when that flag is set.
 * SignalGenerator reads the same arguments by literal names, and GetResources ties every instance
 * to SignalResource.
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

    public class SignalStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_Signal";
        public const string Argument_Signals = "Signals";
        /// <summary>
        /// The constant's name is singular but its value "CheckForSignals" is what SignalGenerator
        /// looks up, so the value must not change alone.
        /// </summary>
        public const string Argument_CheckForSignal = "CheckForSignals";
        public const string Argument_CheckSignals = "CheckSignals";
        public const string Argument_Timeout = "Timeout";
        public const string Argument_ErrorCode = "ErrorCode";

        public SignalStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_SignalStatement_DisplayName", "Code_SignalStatement_Description")
        {
            Category = Translate("Code_StatementCategory_IO");

            //Define arguments
            AddInputArgument<int[]>(Argument_Signals, "Code_SignalStatement_Argument_Signals", "Code_InputArgumentCategory_Configuration", true).EditContext = "OutputArraySignal";
            AddInputArgument<bool>(Argument_CheckForSignal, "Code_SignalStatement_Argument_CheckForSignal", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<int[]>(Argument_CheckSignals, "Code_SignalStatement_Argument_CheckSignals", "Code_InputArgumentCategory_Configuration", true).EditContext = "InputArraySignal";
            AddInputArgument<int>(Argument_Timeout, "Code_SignalStatement_Argument_Timeout", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<int>(Argument_ErrorCode, "Code_SignalStatement_Argument_ErrorCode", "Code_InputArgumentCategory_Configuration", true);
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Signals and CheckForSignals are always shown. Every other identifier, including
            // CheckSignals, Timeout and ErrorCode, follows the stored flag, so clearing the flag
            // hides the whole wait group at once.
            if ((argumentIdentifier == Argument_Signals) || (argumentIdentifier == Argument_CheckForSignal))
            {
                return true;
            }

            return instance.GetInputArgument<bool>(Argument_CheckForSignal);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            IEnumerable<string> items = instance.GetInputArgument<int[]>(Argument_Signals)
                .Select(s => s.ToString());
            // string.Format receives one argument, so the translated template can only refer to
            // index 0. Signals [1,-2] insert "1,-2".
            string text = string.Format(Translate("Code_SignalStatement_Assert"), string.Join(",", items));

            bool checkForSignal = instance.GetInputArgument<bool>(Argument_CheckForSignal);
            if (checkForSignal)
            {
                items = instance.GetInputArgument<int[]>(Argument_CheckSignals)
                    .Select(s => s.ToString());
                string check = string.Join(",", items);
                // Appended only when the flag is on, matching SignalGenerator, which emits
                // IO_WaitSignals under the same condition.
                text += string.Format(Translate("Code_SignalStatement_AndWaitFor"), check);
            }

            return text;
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Only the signal resource is requested; no missing-resource check is overridden here.
            return new Guid[] { SignalResource.ResourceIdentifier };
        }
    }
}
