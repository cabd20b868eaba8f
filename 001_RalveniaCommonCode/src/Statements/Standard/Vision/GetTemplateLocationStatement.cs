/*
 * Defines a vision statement that locates a template. A camera number, picking surface location
 * and result index select the search, a main process and tool pair performs it, and a refinement
 * process and tool pair with scale range, aspect, HOG and color score minimums and a
 * refine-if-occluded flag tunes it. A profile and settling time make up the motion group, and a
 * Location link sits in the output group. Two int outputs report whether a match was found and its
 * template identifier. The summary combines tool, result index and destination, and the resource
 * list names seven resources from the vision and gripper namespaces.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
  public class GetTemplateLocationStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_GetTemplateLocation";

    public const string Argument_CameraNumber = "CameraNumber";
    public const string Argument_VisionProcess = "Process";
    public const string Argument_VisionTool = "Tool";

    /// <summary>
    /// ResultIndex is rendered through FormatArgumentText in the summary rather than read as a raw
    /// int.
    /// </summary>
    public const string Argument_ResultIndex = "ResultIndex";

    public const string Argument_RefinementVisionProcess = "RefinementProcess";
    public const string Argument_RefinementVisionTool = "RefinementTool";
    public const string Argument_ScaleRange = "ScaleRange";
    public const string Argument_MinAspectScore = "MinimumAspectScore";
    public const string Argument_MinHOGScore = "MinimumHogScore";
    public const string Argument_MinColorScore = "MinimumColorScore";

    public const string Argument_Profile = "Profile";
    public const string Argument_SettlingTime = "SettlingTime";

    /// <summary>
    /// There are two location links: the picking surface is an input in the vision properties
    /// group, while Location is the output-group link that the summary names as the destination.
    /// </summary>
    public const string Argument_Location = "Location";
    public const string Argument_PickingSurfaceLocation = "PickingSurfaceLocation";

    public const string Argument_RefineIfOccluded = "RefineIfOccluded";

    /// <summary>
    /// The TemplateIdentifier key is the same string RegisterTemplateStatement uses for its
    /// identifier input; both outputs here are declared as int.
    /// </summary>
    public const string Output_WasFound = "WasFound";
    public const string Output_TemplateIdentifier = "TemplateIdentifier";

    public GetTemplateLocationStatement (ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_GetTemplateLocationStatement_DisplayName", "Code_GetTemplateLocationStatement_Description")
    {
      Category = Translate("Code_StatementCategory_Vision");

      AddInputArgument<int>(Argument_CameraNumber, "Code_GetTemplateLocationStatement_Argument_CameraNumber", Category_visionProperties, true);
      AddInputArgument<GplLocationLink>(Argument_PickingSurfaceLocation, "Code_GetTemplateLocationStatement_Argument_PickingSurfaceLocation", Category_visionProperties, true);
      AddInputArgument<int>(Argument_ResultIndex, "Code_GetTemplateLocationStatement_Argument_ResultIndex", Category_visionProperties, true);
      AddInputArgument<VisionProcessLink>(Argument_VisionProcess, "Code_GetTemplateLocationStatement_Argument_VisionProcess", Category_visionLinks, true);

      // This constraint ties the search tool to the search process; the refinement pair below gets
      // its own constraint.
      AddInputArgument<VisionToolLink>(Argument_VisionTool, "Code_GetTemplateLocationStatement_Argument_VisionTool", Category_visionLinks, true, new InputArgumentVisionToolProcessConstraint(Argument_VisionTool, Argument_VisionProcess));

      AddInputArgument<VisionProcessLink>(Argument_RefinementVisionProcess, "Code_GetTemplateLocationStatement_Argument_RefinementVisionProcess", Category_visionLinks, true);
      AddInputArgument<VisionToolLink>(Argument_RefinementVisionTool, "Code_GetTemplateLocationStatement_Argument_RefinementVisionTool", Category_visionLinks, true, new InputArgumentVisionToolProcessConstraint(Argument_RefinementVisionTool, Argument_RefinementVisionProcess));
      // Refinement thresholds are doubles, grouped with the boolean RefineIfOccluded under the
      // refinement category.
      AddInputArgument<double>(Argument_ScaleRange, "Code_GetTemplateLocationStatement_Argument_ScaleRange", Category_refinementThresholds, true);
      AddInputArgument<double>(Argument_MinAspectScore, "Code_GetTemplateLocationStatement_Argument_MinAspectScore", Category_refinementThresholds, true);
      AddInputArgument<double>(Argument_MinHOGScore, "Code_GetTemplateLocationStatement_Argument_MinHOGScore", Category_refinementThresholds, true);
      AddInputArgument<double>(Argument_MinColorScore, "Code_GetTemplateLocationStatement_Argument_MinColorScore", Category_refinementThresholds, true);
      AddInputArgument<bool>(Argument_RefineIfOccluded, "Code_GetTemplateLocationStatement_Argument_RefineIfOccluded", Category_refinementThresholds, true);

      AddInputArgument<GplProfileLink>(Argument_Profile, "Code_GetTemplateLocationStatement_Argument_Profile", Category_motion, true);
      AddInputArgument<int>(Argument_SettlingTime, "Code_GetTemplateLocationStatement_Argument_SettlingTime", Category_motion, true);
      AddInputArgument<GplLocationLink>(Argument_Location, "Code_GetTemplateLocationStatement_Argument_Location", Category_output, true);

      AddOutputArgument<int>(Output_WasFound, "Code_GetTemplateLocationStatement_Output_WasFound");
      AddOutputArgument<int>(Output_TemplateIdentifier, "Code_GetTemplateLocationStatement_Output_TemplateIdentifier");
    }

    public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
    {
      // Unset tool or location links fall back to translated placeholder text, so the format call
      // never receives a null name here.
      string toolName = instance.GetInputArgument<VisionToolLink>(Argument_VisionTool)?.Name ?? Translate("Code_GetTemplateLocationStatement_UndefinedTool");
      string destinationName = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_GetTemplateLocationStatement_UndefinedLocation");
      // The index text comes from FormatArgumentText, which is given the registry and sequence
      // state rather than only the stored value.
      string index = FormatArgumentText(statementRegistry, state, instance, Argument_ResultIndex);
      // The translated pattern receives tool, index and destination as arguments 0, 1 and 2; for
      // example, tool "Finder", index "0" and location "Pick1" fill those slots in that order.
      return string.Format(Translate("Code_GetTemplateLocationStatement_ToString"), toolName, index, destinationName);
    }

    public override Guid[] GetResources(StatementInstance instance)
    {
      // Seven resource identifiers, mixing object-finder, vision, stereo and utility resources
      // with the gripper variables resource imported from the Gripper namespace.
      return new Guid[]
      {
        ObjectFinderRefineResource.ResourceIdentifier,
        PvVisionResource.ResourceIdentifier,
        GripperVariablesResource.ResourceIdentifier,
        StereoVisionResource.ResourceIdentifier,
        StereoCalibrationSourceResource.ResourceIdentifier,
        StereoLocatorSourceResource.ResourceIdentifier,
        VisionUtilityFunctionsSourceResource.ResourceIdentifier
      };
    }
  }
}
