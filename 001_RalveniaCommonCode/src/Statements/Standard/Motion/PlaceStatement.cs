/*
 * Defines the place motion statement, mirroring the pick statement argument for argument. It takes
 * the target location, profile, height offset, approach mode, optional horizontal compliance
 * settings and payload share. Visibility hides the compliance values while compliance is off, the
 * summary names the destination location, and the resource methods list five resources and check a
 * supplied list for gripper initialization.
 */
using System;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;
using Ralvenia.Common.Code.Statements.Standard.IO.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    /// <summary>
    /// Statement for place statement
    /// </summary>
    public class PlaceStatement : StatementDefinitionBase
    {
        public const string Statement_Identifier = "GPL_Place";

        // Argument identifiers must be unique for this statement alone
        public const string Argument_Location = "Location";
        public const string Argument_Profile = "Profile";
        public const string Argument_Height = "Height";
        public const string Argument_ApproachMode = "ApproachMode";
        public const string Argument_UseHorizontalCompliance = "UseHorizontalCompliance";
        public const string Argument_CompliancePercent = "CompliancePercent";
        /// <summary>
        /// Instances store this value under "ComplianceApproach", the string here rather than the
        /// constant's name. Any rename of the string would make existing lookups read a different
        /// key.
        /// </summary>
        public const string Argument_ComplianceApproachHeight = "ComplianceApproach";
        public const string Argument_PayloadPercent = "PayloadPercent";

        /// <summary>
        /// Initializes a new instance of the <see cref="PlaceStatement"/> class.
        /// </summary>
        /// <param name="languageService">The language service</param>
        public PlaceStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_PlaceStatement_DisplayName",
                 "Code_PlaceStatement_Description")
        {
            Category = Translate("Code_StatementCategory_Motion");

            // The definition is marked with version 3, which the base class keeps.
            Version = 3;

            // Add input arguments to this statement (if any).
            // Input arguments must have unique identifiers within the statement.
            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_PlaceStatement_Argument_Location", "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<GplProfileLink>(Argument_Profile, "Code_PlaceStatement_Argument_Profile", "Code_InputArgumentCategory_Configuration", true);
            // Height and approach mode sit in the offset category; the compliance pair and payload
            // share each get their own category.
            this.AddInputArgument<double>(Argument_Height, "Code_PlaceStatement_Argument_Height", "Code_InputArgumentCategory_Offset", true);
            this.AddInputArgument<MoveApproachMode>(Argument_ApproachMode, "Code_PlaceStatement_Argument_ApproachMode", "Code_InputArgumentCategory_Offset", true);
            this.AddInputArgument<bool>(Argument_UseHorizontalCompliance, "Code_PlaceStatement_Argument_UseHorizontalCompliance", "Code_InputArgumentCategory_Compliance", true);
            this.AddInputArgument<double>(Argument_CompliancePercent, "Code_PlaceStatement_Argument_CompliancePercent", "Code_InputArgumentCategory_Compliance", true);
            this.AddInputArgument<double>(Argument_ComplianceApproachHeight, "Code_PlaceStatement_Argument_ComplianceApproachHeight", "Code_InputArgumentCategory_Compliance", true);
            this.AddInputArgument<double>(Argument_PayloadPercent, "Code_PlaceStatement_Argument_PayloadPercent", "Code_InputArgumentCategory_Payload", true);
        }

        /// <inheritdoc />
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Only CompliancePercent and ComplianceApproach are conditional. Location, profile,
            // height, approach mode, the compliance switch and payload are always shown.
            if (argumentIdentifier == Argument_CompliancePercent || argumentIdentifier == Argument_ComplianceApproachHeight)
            {
                // For example, with UseHorizontalCompliance false, both compliance values return
                // false and are hidden; setting it to true shows them again. Nothing is cleared
                // here.
                return instance.GetInputArgument<bool>(Argument_UseHorizontalCompliance);
            }
            return true;
        }

        /// <inheritdoc />
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state,
            StatementInstance instance)
        {
            // A missing location link or a null name yields the translated "undefined" placeholder
            // instead of an empty name in the summary.
            string locationName = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_PlaceStatement_UndefinedLocation");
            return string.Format(Translate("Code_PlaceStatement_ToLocation"), locationName);
        }

        /// <inheritdoc />
        public override Guid[] GetResources(StatementInstance instance)
        {
            // Claims the same five resources as the pick statement: move, signal, pick-place,
            // gripper and auto-center.
            return new Guid[]
            {
                Motion.Resources.MoveResource.ResourceIdentifier, IO.Resources.SignalResource.ResourceIdentifier, Motion.Resources.PickPlaceResource.ResourceIdentifier, Gripper.Resources.GripperResource.ResourceIdentifier, Motion.Resources.AutoCenterResource.ResourceIdentifier
            };
        }

        /// <inheritdoc />
        public override bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
        { 
            // Any() stops at the first resource found in
            // DefineGripperStatement.InitializationResources. With no match, or an empty array,
            // the result is false.
            var hasMissingResource = allResources.Any(r => DefineGripperStatement.InitializationResources.Contains(r));
            // The translated message is set only when the result is false; when an initialization
            // resource is present, the out value is string.Empty.
            missingResourceMessage = !hasMissingResource ? Translate("Code_DefineGripperStatement_MissingResource_GripperInitialization") : string.Empty;
            return hasMissingResource;
        }
    }
}
