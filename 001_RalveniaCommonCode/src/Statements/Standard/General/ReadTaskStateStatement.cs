/*
 * Defines a statement that reads the state of a task, given by an integer task number, into an
 * integer output named "TaskState". The constructor registers the input and output.
 * StatementArgumentText formats the task number into a translated sentence, and GetResources names
 * the task control resource as what the statement needs.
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
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General
{
    public class ReadTaskStateStatement : StatementDefinitionBase
    {
        #region statement identification

        /// <summary>
        /// Defines the machine readable identifier of this statement type
        /// </summary>
        public const string Statement_Identifier = "GPL_ReadTaskState";

        #endregion

        #region argument identification

        /// <summary>
        /// The number of the task to read
        /// </summary>
        public const string Argument_TaskNumber = "TaskNumber";


        #endregion

        #region output identification

        /// <summary>
        /// The value that is read from the task
        /// </summary>
        public const string Output_TaskState = "TaskState";

        #endregion

        #region constructor

        /// <summary>
        /// Creates a new instance of the <see cref="ReadTaskStateStatement"/> class
        /// </summary>
        /// <param name="languageService">The service providing localization</param>
        public ReadTaskStateStatement(ILanguageService languageService)
            : base(languageService,
                  Statement_Identifier,
                  "Code_ReadTaskStateStatement_DisplayName",
                  "Code_ReadTaskStateStatement_Description")
        {
            Category = Translate("Code_StatementCategory_General");

            // The task number is an int input and is read back by the same identifier in
            // StatementArgumentText.
            AddInputArgument<int>(Argument_TaskNumber, "Code_ReadTaskStateStatement_Argument_TaskNumber", "Code_InputArgumentCategory_Configuration", true);

            AddOutputArgument<int>(Output_TaskState, "Code_ReadTaskStateStatement_Output_TaskState");
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // FormatArgumentText from the base class turns the stored argument into display text,
            // and the result fills the translated template's placeholder.
            var taskNumber = FormatArgumentText(statementRegistry, state, instance, Argument_TaskNumber);

            return string.Format(Translate("Code_ReadTaskStateStatement_ToString"), taskNumber);
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Returns the same identifier TaskControlStatement returns, so both statements point
            // at one shared TaskControlResource.
            return new Guid[] { Resources.TaskControlResource.ResourceIdentifier };
        }

        #endregion
    }
}
