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
   /// <summary>
   /// Represents a statement which moves to a specific location and picks up a carrier.
   /// </summary>
   public class CarrierPickStatement : StatementDefinitionBase
   {
      #region Constants

      /// <summary>
      /// The statement identifier.
      /// </summary>
      public const string Statement_Identifier = "GPL_CarrierPick";

      /// <summary>
      /// Argument for the location to move and pick from.
      /// </summary>
      public const string Argument_Location = "Location";

      /// <summary>
      /// Argument for the profile to use.
      /// </summary>
      public const string Argument_Profile = "Profile";

      /// <summary>
      /// Argument for the tool Z distance.
      /// </summary>
      public const string Argument_ToolZ = "ToolZDistance";

      /// <summary>
      /// Argument for the world Z distance.
      /// </summary>
      public const string Argument_WorldZ = "WorldZDistance";

      /// <summary>
      /// Argument for the speed of the carrier.
      /// </summary>
      public const string Argument_CarrierSpeed = "CarrierSpeed";

      /// <summary>
      /// Argument for enabling horizontal compliance.
      /// </summary>
      public const string Argument_UseHorizontalCompliance = "UseHorizontalCompliance";

      /// <summary>
      /// Argument for specifying the percentage of compliance in the horizontal plane.
      /// </summary>
      public const string Argument_CompliancePercent = "CompliancePercent";

      /// <summary>
      /// Argument for specifying the height of the platform above the picking surface when performing compliance actions.
      /// </summary>
      public const string Argument_ComplianceApproachHeight = "ComplianceApproach";

      /// <summary>
      /// Argument for specifying the payload percentage (unloaded weight).
      /// </summary>
      public const string Argument_PayloadPercent = "PayloadPercent";

      #endregion

      #region Constructors

      /// <summary>
      /// Initializes a new instance of the <see cref="CarrierPickStatement" /> class.
      /// </summary>
      /// <param name="languageService">The language service.</param>
      public CarrierPickStatement(ILanguageService languageService)
         : base(languageService, Statement_Identifier, "Code_CarrierPickStatement_DisplayName", "Code_CarrierPickStatement_Description")
      {
         // Set to 4, so stored instances may have been saved under a lower statement version.
         Version = 4;
         Category = Translate("Code_StatementCategory_Motion");

         AddInputArgument<GplLocationLink>(Argument_Location, "Code_CarrierPickStatement_Argument_Location", "Code_InputArgumentCategory_Configuration");
         AddInputArgument<GplProfileLink>(Argument_Profile, "Code_CarrierPickStatement_Argument_Profile", "Code_InputArgumentCategory_Configuration");
         AddInputArgument<int>(Argument_CarrierSpeed, "Code_CarrierPickStatement_Argument_CarrierSpeed", "Code_InputArgumentCategory_Configuration");
         AddInputArgument<double>(Argument_ToolZ, "Code_CarrierPickStatement_Argument_ToolZ", "Code_InputArgumentCategory_Offset");
         AddInputArgument<double>(Argument_WorldZ, "Code_CarrierPickStatement_Argument_WorldZ", "Code_InputArgumentCategory_Offset");
         // The compliance flag controls whether the percent and approach height arguments are
         // visible.
         AddInputArgument<bool>(Argument_UseHorizontalCompliance, "Code_CarrierPickStatement_Argument_UseHorizontalCompliance", "Code_InputArgumentCategory_Compliance");
         AddInputArgument<double>(Argument_CompliancePercent, "Code_CarrierPickStatement_Argument_CompliancePercent", "Code_InputArgumentCategory_Compliance");
         AddInputArgument<double>(Argument_ComplianceApproachHeight, "Code_CarrierPickStatement_Argument_ComplianceApproachHeight", "Code_InputArgumentCategory_Compliance");
         // The payload percent is the unloaded weight as a percentage.
         AddInputArgument<double>(Argument_PayloadPercent, "Code_CarrierPickStatement_Argument_PayloadPercent",
            "Code_InputArgumentCategory_Payload");
      }

      #endregion

      #region Public Methods

      /// <summary>
      /// Gets a value indicating whether the specified input argument is visible.
      /// </summary>
      /// <param name="argumentIdentifier">The argument identifier</param>
      /// <param name="instance">The statement instance.</param>
      /// <returns><c>true</c> if the specified input argument is visible; otherwise <c>false</c>.</returns>
      public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
      {
         // Every argument is visible by default. Only the two compliance values depend on the
         // flag.
         bool isVisible = true;

         if (argumentIdentifier == Argument_CompliancePercent || argumentIdentifier == Argument_ComplianceApproachHeight)
         {
            // With compliance turned off, the percent and approach height are hidden, but they
            // keep whatever values they held.
            isVisible = instance.GetInputArgument<bool>(Argument_UseHorizontalCompliance);
         }

         return isVisible;
      }

      /// <summary>
      /// Gets the statement text, without indentation and comment.
      /// </summary>
      /// <param name="statementRegistry">The statement registry.</param>
      /// <param name="state">The current sequence state.</param>
      /// <param name="instance">The statement instance.</param>
      /// <returns>The statement text.</returns>
      public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
      {
         // A missing location falls back to a translated placeholder, as in SetComponentStatement.
         string locationName = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_CarrierPickStatement_UndefinedLocation");
         return string.Format(Translate("Code_CarrierPickStatement_FromLocation"), locationName);
      }

      /// <summary>
      /// Gets the ids of the resources (if any) used by the provided statement instance.
      /// </summary>
      /// <param name="instance">The statement instance to process.</param>
      /// <returns>Array of resource ids.</returns>
      public override Guid[] GetResources(StatementInstance instance)
      {
         // A carrier pick needs move, signal, carrier pick/place, gripper and auto-centre
         // resources together.
         return new[] { MoveResource.ResourceIdentifier, SignalResource.ResourceIdentifier, CarrierPickPlaceResource.ResourceIdentifier, GripperResource.ResourceIdentifier, AutoCenterResource.ResourceIdentifier };
      }

      /// <summary>
      /// Checks the provided resources for the gripper initialization resources.
      /// </summary>
      /// <param name="allResources">The resources to check.</param>
      /// <param name="instance">The statement instance.</param>
      /// <param name="missingResourceMessage">The missing resource message.</param>
      /// <returns><c>true</c> if a gripper initialization resource is present; otherwise <c>false</c>.</returns>
      public override bool CheckMissingResources(Guid[] allResources, StatementInstance instance, out string missingResourceMessage)
      {
         // The statement is satisfied if any one of the gripper definition's initialization
         // resources is present among all resources.
         bool hasGripperInitialization = allResources.Any(r => DefineGripperStatement.InitializationResources.Contains(r));
         // The message is empty when satisfied, so callers should rely on the return value rather
         // than the message.
         missingResourceMessage = !hasGripperInitialization ? Translate("Code_DefineGripperStatement_MissingResource_GripperInitialization") : string.Empty;
         return hasGripperInitialization;
      }
      #endregion
   }
}
