/*
 * Defines the carrier place motion statement. The constructor declares nine input arguments, and
 * the two compliance settings are hidden unless horizontal compliance is switched on. The display
 * text is built only from the target location's name. GetResources always reports the same five
 * resource identifiers, whatever the instance holds. CheckMissingResources makes a separate check:
 * it passes only when at least one gripper initialization resource listed by
 * DefineGripperStatement is among the resources available.
 */
using System;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Gripper;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;
using Ralvenia.Common.Code.Statements.Standard.IO.Resources;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
    public class CarrierPlaceStatement : StatementDefinitionBase
    {
        /// <summary>
        /// Identifier passed to the base constructor together with the display name and description
        /// keys.
        /// </summary>
        public const string Statement_Identifier = "GPL_CarrierPlace";

        #region Input Properties
        /// <summary>
        /// Each argument constant is used both to register the argument in the constructor and to
        /// read it back in IsInputArgumentVisible and StatementArgumentText, so both sides stay
        /// matched through this one string.
        /// </summary>
        public const string Argument_Location = "Location";
        public const string Argument_Profile = "Profile";
        public const string Argument_ToolZ = "ToolZDistance";
        public const string Argument_WorldZ = "WorldZDistance";
        public const string Argument_CarrierSpeed = "CarrierSpeed";
        public const string Argument_UseHorizontalCompliance = "UseHorizontalCompliance";
        public const string Argument_CompliancePercent = "CompliancePercent";
        public const string Argument_ComplianceApproachHeight = "ComplianceApproach";
        public const string Argument_PayloadPercent = "PayloadPercent";
        #endregion

        public CarrierPlaceStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_CarrierPlaceStatement_DisplayName", "Code_CarrierPlaceStatement_Description")
        {
            Version = 4;
            Category = Translate("Code_StatementCategory_Motion");

            // The third key groups the arguments. Location, profile and carrier speed go under
            // configuration. The two Z distances go under offset. The compliance trio goes under
            // compliance, and payload goes under its own category.
            this.AddInputArgument<GplLocationLink>(Argument_Location, "Code_CarrierPlaceStatement_Argument_Location", "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<GplProfileLink>(Argument_Profile, "Code_CarrierPlaceStatement_Argument_Profile", "Code_InputArgumentCategory_Configuration", true);
            this.AddInputArgument<int>(Argument_CarrierSpeed, "Code_CarrierPlaceStatement_Argument_CarrierSpeed", "Code_InputArgumentCategory_Configuration", true);

            this.AddInputArgument<double>(Argument_ToolZ, "Code_CarrierPlaceStatement_Argument_ToolZ", "Code_InputArgumentCategory_Offset", true);
            this.AddInputArgument<double>(Argument_WorldZ, "Code_CarrierPlaceStatement_Argument_WorldZ", "Code_InputArgumentCategory_Offset", true);

            // This flag drives the visibility of CompliancePercent and ComplianceApproach in
            // IsInputArgumentVisible.
            this.AddInputArgument<bool>(Argument_UseHorizontalCompliance, "Code_CarrierPlaceStatement_Argument_UseHorizontalCompliance", "Code_InputArgumentCategory_Compliance", true);
            this.AddInputArgument<double>(Argument_CompliancePercent, "Code_CarrierPlaceStatement_Argument_CompliancePercent", "Code_InputArgumentCategory_Compliance", true);
            this.AddInputArgument<double>(Argument_ComplianceApproachHeight, "Code_CarrierPlaceStatement_Argument_ComplianceApproachHeight", "Code_InputArgumentCategory_Compliance", true);
            this.AddInputArgument<double>(Argument_PayloadPercent, "Code_CarrierPlaceStatement_Argument_PayloadPercent", "Code_InputArgumentCategory_Payload", true);
        }

        /// <summary>
        /// For the two compliance arguments, the result is the instance's current
        /// UseHorizontalCompliance value. Every other argument, including the flag itself, is
        /// always shown. Example: with the flag false, CompliancePercent and ComplianceApproach are
        /// hidden while Location and Profile stay visible.
        /// </summary>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            switch (argumentIdentifier)
            {
                case Argument_CompliancePercent:
                case Argument_ComplianceApproachHeight:
                    return instance.GetInputArgument<bool>(Argument_UseHorizontalCompliance);

                default:
                    return true;
            }
        }

        #region StatementArgumentText Method
        /// <summary>
        /// Returns the text to display for a statement instance.
        /// </summary>
        /// <param name="statementRegistry">The statement registry to find the current statement loaded</param>
        /// <param name="state">The current sequence state</param>
        /// <param name="instance">The current statement instance</param>
        /// <returns>The text of the interpolated statement instance arguments</returns>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var location = instance.GetInputArgument<GplLocationLink>(Argument_Location);
            // A missing location and a location whose Name is null both fall back to the
            // translated undefined-location text, because ?. yields null in either case.
            string location_text = location?.Name ?? Translate("Code_CarrierPlaceStatement_UndefinedLocation");

            // The location text fills the first placeholder of the translated format string. No
            // other argument appears in the summary.
            return string.Format(Translate("Code_CarrierPlaceStatement_ToLocation"), location_text);
        }
        #endregion

        #region GetResources Method
        /// <summary>
        /// Gets the resources required by a statement instance.
        /// </summary>
        /// <param name="instance">The statement instance whose resources are requested.</param>
        /// <returns>An array of unique identifiers of the resources that the statement instance requires.</returns>
        public override System.Guid[] GetResources(StatementInstance instance)
        {
            // The instance is not consulted, and a new array is built on every call.
            Guid[] resources = new Guid[]
            {
                MoveResource.ResourceIdentifier,
                SignalResource.ResourceIdentifier,
                CarrierPickPlaceResource.ResourceIdentifier,
                GripperResource.ResourceIdentifier,
                AutoCenterResource.ResourceIdentifier
            };

            return resources;
        }
        #endregion

        #region CheckMissingResources Method
        public override bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
        {
            // True when any available resource appears in
            // DefineGripperStatement.InitializationResources. An empty allResources gives false.
            // The instance parameter is not used.
            bool hasValidApproachRoutineResource = allResources.Any(r => DefineGripperStatement.InitializationResources.Contains(r));
                       
            // The message is empty on success. Otherwise it holds the translated
            // gripper-initialization text, which comes from the DefineGripperStatement key rather
            // than a carrier place key.
            missingResourceMessage = hasValidApproachRoutineResource ? String.Empty : Translate("Code_DefineGripperStatement_MissingResource_GripperInitialization");

            return hasValidApproachRoutineResource;
        }
        #endregion
    }
}
