/*
 * Defines the End marker that closes a block; its only indent change is -1 before, so the End line
 * returns to the level of the statement it closes.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using Definition;

    public class EndStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_End";

        public EndStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_EndStatement_DisplayName", "Code_EndStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentBefore = -1;
        }
    }
}
