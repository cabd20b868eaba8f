/*
 * Defines a statement that starts, pauses, resumes or aborts a task chosen by number. The mode
 * input decides which other inputs the editor shows and which translated template forms the label.
 * Only Start uses the method link named "Sequence". GetResources points at the shared task control
 * resource, and TaskControlValidator checks the method link only in Start mode, matching the
 * visibility rule here.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General
{
    public class TaskControlStatement : StatementDefinitionBase
    {
        #region statement identification

        /// <summary>
        /// Defines the machine readable identifier of this statement type
        /// </summary>
        public const string Statement_Identifier = "GPL_TaskControl";

        #endregion

        #region argument identification

        /// <summary>
        /// The mode of control
        /// </summary>
        public const string Argument_Mode = "Mode";

        /// <summary>
        /// The task ti be controlled
        /// </summary>
        public const string Argument_TaskNumber = "TaskNumber";

        /// <summary>
        /// The method to start on the task
        /// </summary>
        public const string Argument_Sequence = "Sequence";

        #endregion

        #region constructor

        /// <summary>
        /// Creates a new instance of the <see cref="TaskControlStatement"/> class
        /// </summary>
        /// <param name="languageService">The service providing localization</param>
        public TaskControlStatement(ILanguageService languageService)
            : base(languageService,
                  Statement_Identifier,
                  "Code_TaskControlStatement_DisplayName",
                  "Code_TaskControlStatement_Description")
        {
            Category = Translate("Code_StatementCategory_General");

            // Mode is the first input and drives both IsInputArgumentVisible and
            // StatementArgumentText.
            AddInputArgument<TaskControlMode>(Argument_Mode, "Code_TaskControlStatement_Argument_Mode", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<int>(Argument_TaskNumber, "Code_TaskControlStatement_Argument_TaskNumber", "Code_InputArgumentCategory_Configuration", true);
            AddInputArgument<GplMethodLink>(Argument_Sequence, "Code_TaskControlStatement_Argument_Sequence", "Code_InputArgumentCategory_Configuration", false);

        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Mode and task number are shown in every mode, so they return before the mode is
            // read.
            if (argumentIdentifier == Argument_Mode)
            {
                return true;
            }

            if (argumentIdentifier == Argument_TaskNumber)
            {
                return true;
            }

            var mode = instance.GetInputArgument<TaskControlMode>(Argument_Mode);

            var isVisible = false;

            // Only Start shows the method link; Pause, Resume, Abort and any other mode hide it,
            // as they do any unknown identifier.
            if (mode == TaskControlMode.Start)
            {
                isVisible = argumentIdentifier == Argument_Sequence;
            }

            return isVisible;

        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {

            // The method name is read in every mode but used only by the Start template; a missing
            // link gives the translated undefined-sequence text.
            var method = instance.GetInputArgument<GplMethodLink>(Argument_Sequence)?.Name ?? Translate("Code_TaskControlStatement_UndefinedSequence");
            var mode = instance.GetInputArgument<TaskControlMode>(Argument_Mode);
            // The task number goes through the base FormatArgumentText rather than a raw read, so
            // it is formatted the same way as in ReadTaskStateStatement.
            var taskNumber = FormatArgumentText(statementRegistry, state, instance, Argument_TaskNumber);
            var moduleMethod = "";

            // Start passes method and task number to its template, while Pause, Resume and Abort
            // pass only the task number; a mode outside these four leaves the label empty.
            switch (mode)
            {

                case TaskControlMode.Start: 
                    moduleMethod = string.Format(Translate("Code_TaskControlStatement_Start"), method, taskNumber);
                    break;

                case TaskControlMode.Pause: 
                    moduleMethod = string.Format(Translate("Code_TaskControlStatement_Pause"), taskNumber);
                    break;

                case TaskControlMode.Resume: 
                    moduleMethod = string.Format(Translate("Code_TaskControlStatement_Resume"), taskNumber);
                    break;

                case TaskControlMode.Abort: 
                    moduleMethod = string.Format(Translate("Code_TaskControlStatement_Abort"), taskNumber);
                    break;
            }

            return moduleMethod;
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Same identifier ReadTaskStateStatement returns, so both depend on one
            // TaskControlResource.
            return new Guid[] { Resources.TaskControlResource.ResourceIdentifier };
        }

        #endregion
    }
}
