/*
 * Defines a statement that reads the system speed into one integer output named Value. It declares
 * no inputs and overrides no text or resource behaviour, so the base class handles both.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Core.Language;

    public class ReadSystemSpeedStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_ReadSystemSpeed"; 
        public const string Output_Value = "Value";

        public ReadSystemSpeedStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_ReadSystemSpeedStatement_DisplayName",
                "Code_ReadSystemSpeedStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_General");
            // This output is the only argument, so the statement has nothing for the user to
            // configure.
            this.AddOutputArgument<int>(Output_Value, "Code_ReadSystemSpeedStatement_Output_Value");
        }
    }
}
