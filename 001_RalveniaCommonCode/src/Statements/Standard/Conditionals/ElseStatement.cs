/*
 * Defines the Else marker: no arguments, indented -1 before and +1 after, so its line returns to
 * the level of the opening statement and the lines after it indent again.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using Definition;

    public class ElseStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_Else";

        public ElseStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_ElseStatement_DisplayName", "Code_ElseStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentAfter = 1;
            IndentBefore = -1;
        }
    }
}
