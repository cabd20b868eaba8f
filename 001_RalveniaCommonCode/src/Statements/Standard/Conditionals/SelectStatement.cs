/*
 * Defines the Select statement, identified as GPL_Value: no arguments, in the Conditional
 * category, indenting the Case lines that follow by one level.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using DataTypes.Conditions;
    using Definition;

    public class SelectStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_Value";

        public SelectStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_SelectStatement_DisplayName", "Code_SelectStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentAfter = 1;
        }
    }
}
