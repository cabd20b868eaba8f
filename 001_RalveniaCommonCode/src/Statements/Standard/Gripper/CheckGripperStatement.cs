/*
 * Defines the gripper-check statement, which takes one GripperMode input and produces an integer
 * StateDetected output. StatementArgumentText turns the mode into translated display text.
 * GetResources asks for both the gripper resource and the signal resource. CheckMissingResources
 * passes only if the project's resource list already holds at least one entry from
 * DefineGripperStatement.InitializationResources, so this statement depends on gripper
 * initialization being present elsewhere in the project.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper
{
    using System;
    using System.Linq;
    using Common.Code.DataTypes.Sequence.States;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Code.Statements.Registry;
    using Common.Core.Language;
    using Code.Statements.Standard.IO.Resources;
    using Code.Statements.Standard.Gripper.Resources;

    public class CheckGripperStatement : StatementDefinitionBase
    {
        /// <summary>
        /// Argument and output lookups in this class go through these constants, so renaming a
        /// value changes which stored argument an instance is read by.
        /// </summary>
        public const string Statement_Identifier = "GPL_CheckGripper";
        public const string Argument_GripperMode = "Mode";
        public const string Output_StateDetected = "StateDetected";

        public CheckGripperStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_CheckGripperStatement_DisplayName", "Code_CheckGripperStatement_Description")
        {
            Version = 2;

            Category = Translate("Code_StatementCategory_Gripper");

            //Define arguments
            AddInputArgument<GripperMode>(Argument_GripperMode, "Code_CheckGripperStatement_Argument_GripperMode", "Code_InputArgumentCategory_Configuration", true);
            
            AddOutputArgument<int>(Output_StateDetected, "Code_CheckGripperStatement_Output_StateDetected");
        }

        /// <summary>
        /// Return the arguments as a human readable string
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // Starts empty and stays empty for any mode other than Open or Close, so such an
            // instance shows no argument text rather than failing.
            string text = string.Empty;

            GripperMode mode = instance.GetInputArgument<GripperMode>(Argument_GripperMode);
            switch (mode)
            {
                case GripperMode.Open:
                    text = Translate("Code_GripperStatement_Open");
                    break;
                case GripperMode.Close:
                    text = Translate("Code_GripperStatement_Close");
                    break;
            }

            return text;
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Both identifiers are requested for every instance, whatever mode it holds.
            return new Guid[] { GripperResource.ResourceIdentifier, SignalResource.ResourceIdentifier };
        }

        /// <summary>
        /// Succeeds as soon as any entry of allResources appears in
        /// DefineGripperStatement.InitializationResources. An empty allResources makes Any return
        /// false, so the translated missing-initialization message is set and false returned. On
        /// success the message is the empty string, never null.
        /// </summary>
        public override bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
        {
            //Check if a resource from DefineGripperStatement.InitializationResources is present in allResources
            bool resourceFound = allResources.Any(r => DefineGripperStatement.InitializationResources.Contains(r));
            if (resourceFound)
            {
                missingResourceMessage = string.Empty;
            }
            else
            {
                missingResourceMessage = Translate("Code_DefineGripperStatement_MissingResource_GripperInitialization");
            }
            return resourceFound;
        }
    }
}
