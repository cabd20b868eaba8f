/*
 * Defines the If statement: one required conditional collection as its Condition, in the
 * Conditional category, with the following lines indented one level until an Else or End steps
 * back out.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using DataTypes.Conditions;
    using Definition.Inputs;

    public class IfStatement : ConditionalStatementBase
    {
        public const string Statement_Identifier = "GPL_If";

        public IfStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_IfStatement_DisplayName", "Code_IfStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentAfter = 1;
            AddInputArgument<ConditionalCollection>(Argument_Condition, "Code_IfStatement_Argument_Condition", "Code_InputArgumentCategory_Configuration", true, null);
        }
    }
}
