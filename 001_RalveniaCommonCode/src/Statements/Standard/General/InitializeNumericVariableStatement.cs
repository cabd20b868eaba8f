/*
 * Defines a statement that assigns a double value to a numeric variable chosen by link, and
 * renders it as an assignment such as 'Counter = 0'. Both the variable link and the value are
 * configuration inputs.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Definition.Inputs;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Core.Language;

    public class InitializeNumericVariableStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_InitializeNumericVariable";

        public const string Argument_Variable = "Variable";

        public const string Argument_Value = "Value";

        public InitializeNumericVariableStatement(ILanguageService languageService)
            : base(
                languageService,
                Statement_Identifier,
                "Code_InitializeNumericVariable_DisplayName",
                "Code_InitializeNumericVariable_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_General");
            // The variable is held as a link object rather than a name, so the summary reads its
            // Name when the text is built.
            this.AddInputArgument<GplNumericVariableLink>(
                Argument_Variable,
                "Code_InitializeNumericVariable_Argument_Variable",
                "Code_InputArgumentCategory_Configuration",
                true);
            this.AddInputArgument<double>(
                Argument_Value,
                "Code_InitializeNumericVariable_Argument_Value",
                "Code_InputArgumentCategory_Configuration",
                true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry,
            DataTypes.Sequence.States.ISequenceState state,
            StatementInstance instance)
        {
            var variableLink = instance.GetInputArgument<GplNumericVariableLink>(Argument_Variable);
            // When no variable is linked, the translated undefined-variable text takes its place,
            // so the summary still has a left-hand side. For a link named Counter and a value of
            // 5, the result is 'Counter = 5'.
            string variableName = variableLink?.Name ?? this.Translate("Code_InitializeNumericVariable_UndefinedVariable");
            // If this comes back null, string interpolation writes it as empty, which gives text
            // like 'Counter = '.
            string value = this.FormatArgumentText(statementRegistry, state, instance, Argument_Value);
            return $"{variableName} = {value}";
        }
    }
}
