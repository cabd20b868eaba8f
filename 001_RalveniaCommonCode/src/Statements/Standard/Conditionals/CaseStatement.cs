/*
 * Defines the Case branch with one required ConditionalCollection condition; the indent of -1
 * before and +1 after steps each Case line back out of the previous branch body and indents its
 * own body again.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using DataTypes.Conditions;
    using Definition.Inputs;

    public class CaseStatement : ConditionalStatementBase
    {
        public const string Statement_Identifier = "GPL_Case";
        
        public CaseStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_CaseStatement_DisplayName", "Code_CaseStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentBefore = -1;
            IndentAfter = 1;
            AddInputArgument<ConditionalCollection>(Argument_Condition, "Code_CaseStatement_Argument_Condition", "Code_InputArgumentCategory_Configuration", true, null);
        }
    }
}
