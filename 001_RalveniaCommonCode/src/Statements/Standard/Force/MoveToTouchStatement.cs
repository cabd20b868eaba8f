/*
 * Describes the move-to-touch statement: the constructor registers seven inputs and an integer
 * WasFound output. The overrides control when the touch location is visible, build the summary
 * text from direction and maximum distance, and list the resources the statement needs. Only
 * TouchLocation depends on another input, RecordTouchPosition. MoveToTouchValidator checks that
 * same reference only under the same flag, so the two rules have to change together.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.General.Resources;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force
{
    public class MoveToTouchStatement : Definition.StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_MoveToTouch";

        public const string Argument_Direction = "Direction";  

        public const string Argument_Force = "Force";          

        public const string Argument_RecordTouchPosition = "RecordTouchPosition"; 

        public const string Argument_Profile = "Profile";      

        public const string Argument_MaxDistance = "MaxDistance";       

        /// <summary>
        /// The stored key is "Retract", not "RetractDistance"; RefineSlotStatement uses the same
        /// string for its depth retract argument.
        /// </summary>
        public const string Argument_RetractDistance = "Retract";       

        public const string Argument_TouchLocation = "TouchLocation"; 

        public const string Output_WasFound = "WasFound";              

        public MoveToTouchStatement(ILanguageService languageService) : 
            
            base(languageService, Statement_Identifier, "Code_MoveToTouchStatement_DisplayName", "Code_MoveToTouchStatement_Description")
        {

            Category = Translate("Code_StatementCategory_Force");

            // Direction is an enum argument, and StatementArgumentText turns its value into text
            // with the enum overload of Translate.
            this.AddInputArgument<MoveToTouchDirection>(
                Argument_Direction,
                "Code_MoveToTouchStatement_Argument_Direction",
                    "Code_InputArgumentCategory_Configuration",
                true);

            this.AddInputArgument<double>(
                Argument_Force,
                "Code_MoveToTouchStatement_Argument_Force",
                    "Code_InputArgumentCategory_Configuration",
                true);
            
            this.AddInputArgument<bool>(
                Argument_RecordTouchPosition,
                "Code_MoveToTouchStatement_Argument_RecordTouchPosition",
                    "Code_InputArgumentCategory_Configuration",
                true);
            
            this.AddInputArgument<DataTypes.Gpl.GplProfileLink>(
                Argument_Profile,
                "Code_MoveToTouchStatement_Argument_Profile",
                    "Code_InputArgumentCategory_Operation",
                true);
            
            this.AddInputArgument<double>(
                Argument_MaxDistance,
                "Code_MoveToTouchStatement_Argument_MaxDistance",
                    "Code_InputArgumentCategory_Operation",
                true);
            
            this.AddInputArgument<double>(
                Argument_RetractDistance,
                "Code_MoveToTouchStatement_Argument_RetractDistance",
                    "Code_InputArgumentCategory_Operation",
                true);
            
            // The only input registered with a false final flag and the only one in the output
            // category. It is shown and validated only when RecordTouchPosition is true.
            this.AddInputArgument<Common.Code.DataTypes.Gpl.GplLocationLink>(
                Argument_TouchLocation,
                "Code_MoveToTouchStatement_Argument_TouchLocation",
                    "Code_InputArgumentCategory_Output",
                false);

            this.AddOutputArgument<int>(
               Output_WasFound,
               "Code_MoveToTouchStatement_Output_WasFound");
        }

        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // True for every argument except TouchLocation, which follows RecordTouchPosition:
            // with recording off the location is hidden, and with it on everything is shown.
            return (argumentIdentifier != Argument_TouchLocation) || instance.GetInputArgument<bool>(Argument_RecordTouchPosition);
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var direction = instance.GetInputArgument<MoveToTouchDirection>(Argument_Direction);
            var directionDescription = Translate<MoveToTouchDirection>(direction);
            // MaxDistance goes through FormatArgumentText, which also receives the registry and
            // state, while the direction is read straight from the instance.
            var maxDistanceValue = FormatArgumentText(statementRegistry, state, instance, Argument_MaxDistance);

            return string.Format(Translate("Code_MoveToTouchStatement_ToString"),
                                 directionDescription, maxDistanceValue);
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // The same seven shared force resources as the other force statements, with
            // MoveToTouchResource as the statement-specific eighth.
            return new Guid[]
            {
                LibraryFunctionsResource.ResourceIdentifier,
                ComplianceResource.ResourceIdentifier,
                FilterResource.ResourceIdentifier,
                ForceControlResource.ResourceIdentifier,
                ForceGraphicsResource.ResourceIdentifier,
                Matrix3x3Resource.ResourceIdentifier,
                Vector3Resource.ResourceIdentifier,
                MoveToTouchResource.ResourceIdentifier
            };
        }
    }
}
