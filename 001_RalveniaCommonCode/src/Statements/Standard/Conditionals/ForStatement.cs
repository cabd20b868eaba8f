/*
 * Defines a counting loop with two required integer inputs, Start and Count, and an integer
 * Iterator output that later statements can read; the lines after it indent one level.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Conditionals
{
    using Core.Language;
    using DataTypes.Sequence.States;
    using Definition;
    using Definition.Inputs;
    using Instances;
    using Registry;

    public class ForStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_For";
        /// <summary>
        /// These names are the keys the generator uses to read the inputs and find the iterator
        /// output.
        /// </summary>
        public const string Argument_StartIndex = "Start";
        public const string Argument_Count = "Count";
        public const string Output_Iterator = "Iterator";

        public ForStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_ForStatement_DisplayName", "Code_ForStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Conditional");
            IndentAfter = 1;
            AddInputArgument<int>(Argument_StartIndex, "Code_ForStatement_Argument_StartIndex", "Code_InputArgumentCategory_Configuration", true, null);
            AddInputArgument<int>(Argument_Count, "Code_ForStatement_Argument_Count", "Code_InputArgumentCategory_Configuration", true, null);
            AddOutputArgument<int>(Output_Iterator, "Code_ForStatement_Output_Iterator");
        }
        
        /// <summary>
        /// Builds the summary for an instance from the two formatted inputs; if they format as 1
        /// and 10 the text is "1 to 10".
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var starttext = FormatArgumentText(statementRegistry,state, instance, Argument_StartIndex);
            var counttext = FormatArgumentText(statementRegistry, state, instance, Argument_Count);
            return $"{starttext} to {counttext}";
        }
    }
}
