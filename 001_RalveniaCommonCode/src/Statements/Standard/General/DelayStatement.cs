/*
 * Declares a general-purpose delay statement that takes one integer time input and renders it in
 * the editor through a translated format string.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Core.Language;

    public class DelayStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_Delay";
        public const string Argument_Time = "Time";

        public DelayStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_DelayStatement_DisplayName",
                "Code_DelayStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_General");
            this.AddInputArgument<int>(
                Argument_Time,
                "Code_DelayStatement_Argument_Time",
                "Code_InputArgumentCategory_Configuration",
                true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry,
            DataTypes.Sequence.States.ISequenceState state,
            StatementInstance instance)
        {
            string time = this.FormatArgumentText(statementRegistry, state, instance, Argument_Time);
            // The translated text is used as a string.Format template with the time in slot {0}.
            // For a template 'Delay {0}' and a formatted time of '250', the result is 'Delay 250'.
            // A template that asks for {1} would throw FormatException.
            return string.Format(this.Translate("Code_DelayStatement_ToString"), time);
        }
    }
}
