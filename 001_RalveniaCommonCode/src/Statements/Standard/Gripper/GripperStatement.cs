/*
 * Defines the open/close gripper statement, which has a single mode input. It renders the mode as
 * translated Open or Close text and declares the gripper and signal resources it needs. Its
 * resource check fails with a translated message unless one of DefineGripperStatement's
 * initialization resources is present among all resources.
 */
using Ralvenia.Common.Code.Statements.Standard.IO.Resources;

namespace Ralvenia.Common.Code.Statements.Standard.Gripper
{
    using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;
    using Ralvenia.Common.Code.Statements.Definition;
    using Ralvenia.Common.Code.Statements.Definition.Inputs;
    using Ralvenia.Common.Code.Statements.Instances;
    using Ralvenia.Common.Code.Statements.Registry;
    using Ralvenia.Common.Core.Language;
    using System;
    using System.Linq;
    
    public class GripperStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_Gripper";
        public const string Argument_GripperMode = "Mode";

        public GripperStatement(ILanguageService languageService)
            : base(languageService,
                Statement_Identifier,
                "Code_GripperStatement_DisplayName",
                "Code_GripperStatement_Description")
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
            this.AddInputArgument<GripperMode>(
                Argument_GripperMode,
                "Code_GripperStatement_Argument_GripperMode",
                "Code_InputArgumentCategory_Configuration",
                true);
        }

        public override string StatementArgumentText(
            IStatementRegistry statementRegistry,
            DataTypes.Sequence.States.ISequenceState state,
            StatementInstance instance)
        {
            // Starts empty, so a mode other than Open or Close yields an empty summary rather than
            // null.
            string statementText = string.Empty;
            GripperMode gripperMode = instance.GetInputArgument<GripperMode>(Argument_GripperMode);
            switch (gripperMode)
            {
                case GripperMode.Open:
                    statementText = this.Translate("Code_GripperStatement_Open");
                    break;

                case GripperMode.Close:
                    statementText = this.Translate("Code_GripperStatement_Close");
                    break;
            }

            return statementText;
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Every instance needs the general gripper resource and the signal resource from the
            // IO statements, whatever the mode.
            return new[] { GripperResource.ResourceIdentifier, SignalResource.ResourceIdentifier };
        }
        
        public override bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
        {
            // Passes when any resource in allResources is the DIO or the servo gripper resource.
            // An empty array, or one holding only GripperResource and GripperVariablesResource,
            // fails. The out message is empty on success and the translated missing-initialization
            // text otherwise.
            var hasResource = allResources.Any(r => DefineGripperStatement.InitializationResources.Contains(r));
            missingResourceMessage = hasResource ? string.Empty : Translate("Code_DefineGripperStatement_MissingResource_GripperInitialization");
            return hasResource;
        }
    }

    
}
