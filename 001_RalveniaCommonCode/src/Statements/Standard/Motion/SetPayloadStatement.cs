using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Robot statement that sets the payload as a percent. It declares no resources of its own.
    /// </summary>
    public class SetPayloadStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_SetPayload";

        #region Input Properties
        public const string Argument_Percent = "Percent";
        #endregion

        public SetPayloadStatement(ILanguageService languageService) : base(languageService, Statement_Identifier,
            "Code_SetPayloadStatement_DisplayName", "Code_SetPayloadStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Robot");

            // A double is given with no range limit here, so any check on the percent happens
            // elsewhere.
            this.AddInputArgument<double>(Argument_Percent, "Code_SetPayloadStatement_Argument_Percent",
            "Code_InputArgumentCategory_Configuration", true);
        }

        #region StatementArgumentText Method
        /// <summary>
        /// Returns the text to display for a statement instance.
        /// </summary>
        /// <param name="statementRegistry">The statement registry to find the current statement loaded</param>
        /// <param name="state">The current sequence state</param>
        /// <param name="instance">The current statement instance</param>
        /// <returns>The text of the interpolated statement instance arguments</returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // The summary is only the formatted percent argument, with no unit or label added.
            return FormatArgumentText(statementRegistry, state, instance, Argument_Percent);
        }
        #endregion
    }
}
