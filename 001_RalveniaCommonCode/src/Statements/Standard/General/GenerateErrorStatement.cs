/*
 * Defines a statement that raises a configured integer error code. Its summary text shows that
 * code, and every instance depends on the default error resource.
 */
namespace Ralvenia.Common.Code.Statements.Standard.General
{
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Code.Statements.Standard.General.Resources;
    using Ralvenia.Common.Core.Language;

    public class GenerateErrorStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_GenerateError";

        public const string Argument_ErrorCode = "ErrorCode";

        public GenerateErrorStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_GenerateErrorStatement_DisplayName",
                "Code_GenerateErrorStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_General");
            this.AddInputArgument<int>(
                Argument_ErrorCode,
                "Code_GenerateErrorStatement_Argument_ErrorCode",
                "Code_InputArgumentCategory_Configuration",
                true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry,
            DataTypes.Sequence.States.ISequenceState state,
            StatementInstance instance)
        {
            // The null-coalescing fallback keeps the summary a non-null string: if no text is
            // produced for ErrorCode, an empty string is shown instead.
            return this.FormatArgumentText(statementRegistry, state, instance, Argument_ErrorCode) ?? "";
        }
        public override System.Guid[] GetResources(StatementInstance instance)
        {
            // The resource list does not depend on the instance, so each use of this statement
            // pulls in the same single resource.
            return new[] { GenerateErrorDefaultResource.ResourceIdentifier };
        }
    }
}
