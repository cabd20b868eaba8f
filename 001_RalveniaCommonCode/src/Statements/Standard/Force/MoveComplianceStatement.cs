/*
 * Describes the compliant-move statement: the constructor registers eight inputs and one integer
 * output, each with translated name and category keys. The overrides decide which inputs are
 * shown, what summary text an instance displays and which resources come with it.
 * IsInputArgumentVisible and StatementArgumentText read current values back from the
 * StatementInstance, so their results follow the instance's present argument values. The
 * identifier constants are public so other classes can look up the same arguments, and changing a
 * string value changes the key every one of those lookups uses.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.General.Resources;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force
{
    public class MoveComplianceStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_MoveCompliance";

        /// <summary>
        /// Toggle that decides whether ForceThreshold and MaximumOvershoot are shown; see
        /// IsInputArgumentVisible.
        /// </summary>
        public const string Argument_UseForceThreshold = "UseForceThreshold";  
        public const string Argument_ComplianceForce = "ComplianceForce";
        public const string Argument_ComplianceGainPercent = "ComplianceGainPercent";
        public const string Argument_ForceThreshold = "ForceThreshold";         
        public const string Argument_MaximumOvershoot = "MaximumOvershoot";       
        public const string Argument_Profile = "Profile";                      
        public const string Argument_Location = "Location";                 
        public const string Argument_Timeout = "Timeout";

        /// <summary>
        /// The constant's name and its string value differ, and lookups go by the value
        /// "WasTriggerFound". It is registered below as an int output, not a bool.
        /// </summary>
        public const string Output_TriggerFound = "WasTriggerFound";              

        public MoveComplianceStatement(ILanguageService languageService) :

            base(languageService, Statement_Identifier, "Code_MoveComplianceStatement_DisplayName", "Code_MoveComplianceStatement_Description")
        {

            // Category is stored as already translated text, computed once here from the language
            // service.
            Category = Translate("Code_StatementCategory_Force");

            // Each input takes its identifier, a display-name key, a category key and a final
            // flag. That flag is true for every input here, while the sibling force statements
            // pass false only for their output-category location argument.
            this.AddInputArgument<bool>(
                Argument_UseForceThreshold,
                "Code_MoveComplianceStatement_Argument_UseForceThreshold",
                "Code_InputArgumentCategory_Configuration",
                true);

            this.AddInputArgument<double>(
                Argument_ComplianceForce,
                "Code_MoveComplianceStatement_Argument_ComplianceForce",
                "Code_InputArgumentCategory_Thresholds",
                true);

            this.AddInputArgument<double>(
                Argument_ComplianceGainPercent,
                "Code_MoveComplianceStatement_Argument_ComplianceGainPercent",
                "Code_InputArgumentCategory_Thresholds",
                true);

            this.AddInputArgument<double>(
                Argument_ForceThreshold,
                "Code_MoveComplianceStatement_Argument_ForceThreshold",
                "Code_InputArgumentCategory_Thresholds",
                true);

            this.AddInputArgument<double>(
                Argument_MaximumOvershoot,
                "Code_MoveComplianceStatement_Argument_MaximumOvershoot",
                "Code_InputArgumentCategory_Thresholds",
                true);

            this.AddInputArgument<GplProfileLink>(
                Argument_Profile,
                "Code_MoveComplianceStatement_Argument_Profile",
                "Code_InputArgumentCategory_Operation",
                true);

            this.AddInputArgument<GplLocationLink>(
                Argument_Location,
                "Code_MoveComplianceStatement_Argument_Location",
                "Code_InputArgumentCategory_Operation",
                true);

            this.AddInputArgument<int>(
                Argument_Timeout,
                "Code_MoveComplianceStatement_Argument_Timeout",
                "Code_InputArgumentCategory_Operation",
                true);

            this.AddOutputArgument<int>(
               Output_TriggerFound,
               "Code_MoveComplianceStatement_Output_TriggerFound");
        }

        /// <summary>
        /// Every argument starts out visible; only the two threshold settings depend on another
        /// value.
        /// </summary>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            var visible = true;

            if ((argumentIdentifier == Argument_ForceThreshold) ||
                (argumentIdentifier == Argument_MaximumOvershoot))
            {
                // The threshold inputs follow UseForceThreshold: with it false, ForceThreshold and
                // MaximumOvershoot are hidden while ComplianceForce and ComplianceGainPercent stay
                // visible.
                visible = instance.GetInputArgument<bool>(Argument_UseForceThreshold);
            }

            return visible;
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            // A null location link falls back to the translated undefined-location text, which
            // reuses the plain move statement's key. For example, a link named Place1 fills the
            // ToString pattern with Place1.
            var location = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_MoveStatement_UndefinedLocation");

            return string.Format(Translate("Code_MoveComplianceStatement_ToString"),
                                 location);
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            // Eight resource identifiers: the first seven are the same in all three force
            // statements, and only the last, MoveComplianceResource, is specific to this one. The
            // list never depends on the instance's argument values.
            return new Guid[]
            {
                LibraryFunctionsResource.ResourceIdentifier,
                ComplianceResource.ResourceIdentifier,
                FilterResource.ResourceIdentifier,
                ForceControlResource.ResourceIdentifier,
                ForceGraphicsResource.ResourceIdentifier,
                Matrix3x3Resource.ResourceIdentifier,
                Vector3Resource.ResourceIdentifier,
                MoveComplianceResource.ResourceIdentifier
            };
        }
    }
}
