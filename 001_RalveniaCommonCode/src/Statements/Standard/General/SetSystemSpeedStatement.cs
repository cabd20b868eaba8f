/*
 * Defines a statement that sets the system speed from one integer input and shows that value, with
 * no extra wording, as its summary text.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Core.Language;

    public class SetSystemSpeedStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_SetSystemSpeed";
        public const string Argument_Speed = "Speed";

        public SetSystemSpeedStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_SetSystemSpeedStatement_DisplayName",
                "Code_SetSystemSpeedStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_General");
            this.AddInputArgument<int>(
                Argument_Speed,
                "Code_SetSystemSpeedStatement_Argument_Speed",
                "Code_InputArgumentCategory_Configuration",
                true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry,
            DataTypes.Sequence.States.ISequenceState state,
            StatementInstance instance)
        {
            // The formatted speed is returned as-is, with no template and no fallback, so the
            // summary is exactly what FormatArgumentText yields for Speed, null included.
            return this.FormatArgumentText(statementRegistry, state, instance, Argument_Speed);
        }
    }
}
