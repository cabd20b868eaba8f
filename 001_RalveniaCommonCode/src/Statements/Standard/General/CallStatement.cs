/*
 * Defines the editor statement that calls another sequence. It registers a single required
 * method-link input under "Program" and turns that link into the short text shown for the
 * statement. The constructor sets the category and argument list once. StatementArgumentText later
 * reads the stored link back from a StatementInstance through the same identifier constant.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.General
{
    public class CallStatement : StatementDefinitionBase
    {
        #region statement identification

        /// <summary>
        /// Defines the machine readable identifier of this statement type
        /// </summary>
        public const string Statement_Identifier = "GPL_Call";
        
        #endregion

        #region argument identification

        /// <summary>
        /// The sequence file to be called
        /// </summary>
        public const string Argument_Program = "Program";

        #endregion

        #region constructor

        /// <summary>
        /// Creates a new instance of the <see cref="CallStatement"/> class
        /// </summary>
        /// <param name="languageService">The service providing localization</param>
        public CallStatement(ILanguageService languageService)
            : base(languageService,
                  Statement_Identifier,
                  "Code_CallStatement_DisplayName",
                  "Code_CallStatement_Description")
        {

            Category = Translate("Code_StatementCategory_General");

            // The identifier passed here must match the one read in StatementArgumentText, since
            // both sides look the argument up by this string.
            AddInputArgument<GplMethodLink>(Argument_Program, "Code_CallStatement_Argument_Program", "Code_InputArgumentCategory_Configuration", true);

        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // When no link is stored, the null-conditional yields null and the translated
            // undefined-program text is shown instead; a link named Main gives 'Main'.
            var program = instance.GetInputArgument<GplMethodLink>(Argument_Program)?.Name ?? Translate("Code_CallStatement_UndefinedProgram");

            return string.Format("'{0}'", program);
        }
        #endregion
    }
}
