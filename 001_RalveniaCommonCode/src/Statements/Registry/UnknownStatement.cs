/*
 * Statement definition built from an existing instance: it takes that instance's statement
 * identifier but uses the generic unknown-statement display name and description keys.
 */
namespace Ralvenia.Common.Code.Statements.Registry
{
    using Core.Language;
    using Instances;
    using Standard.Conditionals;

    public class UnknownStatement : ConditionalStatementBase
    {
        public UnknownStatement(ILanguageService languageService, StatementInstance statementInstance) : base(languageService, statementInstance.StatementIdentifier, "Code_UnknownStatement_DisplayName", "Code_UnknownStatement_Description")
        {

        }
    }
}
