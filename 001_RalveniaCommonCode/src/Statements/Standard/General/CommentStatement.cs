/*
 * Defines a comment statement that stores one free-text input named "Text" and shows that text
 * unchanged as the statement's label. The editor name is overridden to a single apostrophe, the
 * same prefix the generated code uses for its comment lines.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Definition.Outputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.General
{
    public class CommentStatement : StatementDefinitionBase
    {
        #region statement identification

        /// <summary>
        /// Defines the machine readable identifier of this statement type
        /// </summary>
        public const string Statement_Identifier = "GPL_Comment";


        #endregion

        #region argument identification

        /// <summary>
        /// The comment text
        /// </summary>
        public const string Argument_Text = "Text";


        #endregion

        /// <summary>
        /// Overrides the display name given to the base constructor, so the editor shows only an
        /// apostrophe for this statement.
        /// </summary>
        public override string EditorDisplayName => "'";

        #region constructor

        /// <summary>
        /// Creates a new instance of the <see cref="CommentStatement"/> class
        /// </summary>
        /// <param name="languageService">The service providing localization</param>
        public CommentStatement(ILanguageService languageService)
            : base(languageService,
                  Statement_Identifier,
                  "Code_CommentStatement_DisplayName",
                  "Code_CommentStatement_Description")
        {

            Category = Translate("Code_StatementCategory_General");

            AddInputArgument<string>(Argument_Text, "Code_CommentStatement_Argument_Text", "Code_InputArgumentCategory_Configuration", true);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // Returns the stored text without formatting or translation, so the label is exactly
            // what the user typed; no fallback text is substituted when it is unset.
            return instance.GetInputArgument<string>(Argument_Text);
        }

        #endregion
    }
}
