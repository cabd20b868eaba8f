/*
 * Defines a statement that either clears the robot tool or sets it to a linked location. The Tool
 * input is shown only in Set mode, and the summary is translated Clear or Set text.
 * SetToolGenerator and SetToolValidator act on the same two argument identifiers.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper
{
    using Ralvenia.Common.Code.DataTypes.Gpl;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Definition.Inputs;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Core.Language;

    public class SetToolStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_SetTool";
        /// <summary>
        /// This argument uses the identifier 'Mode', the same string as GripperStatement's mode
        /// argument, though the enum types differ.
        /// </summary>
        public const string Argument_ToolMode = "Mode";
        public const string Argument_Tool = "Tool";

        public SetToolStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_SetToolStatement_DisplayName",
                "Code_SetToolStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
            this.AddInputArgument<SetToolMode>(
                Argument_ToolMode,
                "Code_SetToolStatement_Argument_ToolMode",
                "Code_InputArgumentCategory_Configuration",
                true);
            // The tool is a location link, and it is shown, validated and used in generation only
            // when the mode is Set.
            this.AddInputArgument<GplLocationLink>(
                Argument_Tool,
                "Code_SetToolStatement_Argument_Tool",
                "Code_InputArgumentCategory_Configuration",
                false);
        }

        public override bool IsInputArgumentVisible(
            string argumentIdentifier,
            StatementInstance instance)
        {
            // The mode is always visible, since Tool's visibility depends on the mode and could
            // otherwise never be revealed.
            if (argumentIdentifier == Argument_ToolMode)
            {
                return true;
            }

            bool visible = false;
            SetToolMode toolMode = instance.GetInputArgument<SetToolMode>(Argument_ToolMode);
            // Only Set shows Tool; Clear or any other mode leaves every argument except the mode
            // hidden.
            switch (toolMode)
            {
                case SetToolMode.Set:
                    visible = argumentIdentifier == Argument_Tool;
                    break;
            }

            return visible;
        }
        public override string StatementArgumentText(IStatementRegistry statementRegistry, DataTypes.Sequence.States.ISequenceState state, StatementInstance instance)
        {
            string statementText = string.Empty;
            SetToolMode gripperMode = instance.GetInputArgument<SetToolMode>(Argument_ToolMode);
            // A mode other than Clear or Set leaves the summary empty.
            switch (gripperMode)
            {
                case SetToolMode.Clear:
                    statementText = this.Translate("Code_SetToolStatement_ClearTool");
                    break;

                case SetToolMode.Set:
                    statementText = this.Translate("Code_SetToolStatement_SetTool");
                    break;
            }

            return statementText;
        }
    }
}
