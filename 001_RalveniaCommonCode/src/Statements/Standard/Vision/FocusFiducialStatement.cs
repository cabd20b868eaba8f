/*
 * Defines a vision statement that pairs a fiducial process and tool with a sharpness process and
 * tool, alongside camera number, settling time, ArucoNumber, search window size, sharpness
 * threshold, iteration limit and motion profile inputs. Each tool argument is bound to its process
 * argument through a constraint. The output group holds an UpdateLocation flag and a Location
 * link, and the link's visibility depends on that flag. Editors ask IsInputArgumentVisible per
 * argument, the summary shows the sharpness process name, and the resource list names one focus
 * resource.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
  public class FocusFiducialStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_FocusFiducial";

    public const string Argument_CameraNumber = "CameraNumber";
    public const string Argument_SettlingTime = "SettlingTime";

    /// <summary>
    /// The fiducial and sharpness groups each have a process key and a tool key; the constructor
    /// passes each pair to a constraint so the tool argument is linked to its own process argument.
    /// </summary>
    public const string Argument_FiducialVisionProcess = "FiducialProcess";
    public const string Argument_FiducialVisionTool = "FiducialTool";

    public const string Argument_SharpnessVisionProcess = "SharpnessProcess";
    public const string Argument_SharpnessVisionTool = "SharpnessTool";
    public const string Argument_ArucoNumber = "ArucoNumber";
    public const string Argument_SearchWindowSize = "SearchWindowSize";
    public const string Argument_SharpnessThreshold = "SharpnessThreshold";
    public const string Argument_MaximumIterations = "MaximumIterations";
    public const string Argument_Profile = "Profile";
    public const string Argument_UpdateLocation = "UpdateLocation";
    public const string Argument_Location = "Location";

    public FocusFiducialStatement (ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_FocusFiducialStatement_DisplayName", "Code_FocusFiducialStatement_Description")
    {
      Category = Translate("Code_StatementCategory_Vision");

      AddInputArgument<int>(Argument_CameraNumber, "Code_FocusFiducialStatement_Argument_CameraNumber", Category_visionProperties, true);
      AddInputArgument<int>(Argument_SettlingTime, "Code_FocusFiducialStatement_Argument_SettlingTime", Category_visionProperties, true);

      AddInputArgument<VisionProcessLink>(Argument_FiducialVisionProcess, "Code_FocusFiducialStatement_Argument_FiducialVisionProcess", Category_visionLinks, true);
      // The constraint takes the tool identifier first and the process identifier second, the same
      // order every statement in this namespace uses.
      AddInputArgument<VisionToolLink>(Argument_FiducialVisionTool, "Code_FocusFiducialStatement_Argument_FiducialVisionTool", Category_visionLinks, true, new InputArgumentVisionToolProcessConstraint(Argument_FiducialVisionTool, Argument_FiducialVisionProcess));

      AddInputArgument<VisionProcessLink>(Argument_SharpnessVisionProcess, "Code_FocusFiducialStatement_Argument_SharpnessVisionProcess", Category_visionLinks, true);
      AddInputArgument<VisionToolLink>(Argument_SharpnessVisionTool, "Code_FocusFiducialStatement_Argument_SharpnessVisionTool", Category_visionLinks, true, new InputArgumentVisionToolProcessConstraint(Argument_SharpnessVisionTool, Argument_SharpnessVisionProcess));
      AddInputArgument<int>(Argument_ArucoNumber, "Code_FocusFiducialStatement_Argument_ArucoNumber", Category_visionProperties, true);
      // SearchWindowSize is the only double input; the sharpness threshold and iteration limit are
      // ints.
      AddInputArgument<double>(Argument_SearchWindowSize, "Code_FocusFiducialStatement_Argument_SearchWindowSize", Category_configuration, true);
      AddInputArgument<int>(Argument_SharpnessThreshold, "Code_FocusFiducialStatement_Argument_SharpnessThreshold", Category_configuration, true);
      AddInputArgument<int>(Argument_MaximumIterations, "Code_FocusFiducialStatement_Argument_MaximumIterations", Category_configuration, true);

      AddInputArgument<GplProfileLink>(Argument_Profile, "Code_FocusFiducialStatement_Argument_Profile", Category_configuration, true);
      AddInputArgument<bool>(Argument_UpdateLocation, "Code_FocusFiducialStatement_Argument_UpdateLocation", Category_output, true);
      // Location is the one argument registered with false as the last flag, and it is also the
      // one whose visibility IsInputArgumentVisible controls.
      AddInputArgument<GplLocationLink>(Argument_Location, "Code_FocusFiducialStatement_Argument_Location", Category_output, false);
    }

    public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
    {
      // Any argument other than Location short-circuits to visible without reading the instance;
      // Location is visible only when UpdateLocation is true. For example, with UpdateLocation
      // false, asking about "Location" returns false while "Profile" returns true.
      return argumentIdentifier != Argument_Location || instance.GetInputArgument<bool>(Argument_UpdateLocation);
    }

    public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
    {
      // The summary uses the sharpness process rather than a tool, and is null when that link is
      // unset.
      return instance.GetInputArgument<VisionProcessLink>(Argument_SharpnessVisionProcess)?.Name;
    }

    public override Guid[] GetResources(StatementInstance instance)
    {
      // Only the focus-fiducial resource is declared.
      return new Guid[]
      {
        FocusFiducialResource.ResourceIdentifier
      };
    }
  }
}
