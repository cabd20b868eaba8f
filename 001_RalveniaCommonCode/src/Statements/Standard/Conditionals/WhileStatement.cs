/*
 * Defines the While loop: one required conditional collection as its Condition, in the Conditional
 * category, with the body indented one level until its End, which the generator emits as Loop.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using DataTypes.Conditions;
    using Definition.Inputs;

    public class WhileStatement : ConditionalStatementBase
    {
        public const string Statement_Identifier = "GPL_While";

        public WhileStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_WhileStatement_DisplayName", "Code_WhileStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentAfter = 1;
            AddInputArgument<ConditionalCollection>(Argument_Condition, "Code_WhileStatement_Argument_Condition", "Code_InputArgumentCategory_Configuration", true, null);
        }
    }
}
