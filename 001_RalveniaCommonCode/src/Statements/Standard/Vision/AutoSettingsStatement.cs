/*
 * Defines the vision statement that takes a camera number, gain and contrast thresholds and an
 * acquisition tool link, and reports white level, black level, intensity and sharpness as double
 * outputs. The constructor registers every argument once, and the summary text and resource list
 * are then produced per StatementInstance.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
  public class AutoSettingsStatement : StatementDefinitionBase
  {
    /// <summary>
    /// Identifier handed to the base constructor; the argument and output constants below are the
    /// keys used both at registration and in instance lookups, so StatementArgumentText must use
    /// the same constant the constructor registered.
    /// </summary>
    public const string Statement_Identifier = "GPL_AutoSettings";
    public const string Argument_CameraNumber = "CameraNumber";
    public const string Argument_GainThreshold = "GainThreshold";
    public const string Argument_ContrastThreshold = "ContrastThreshold";
    public const string Argument_AcquisitionTool = "AcquisitionTool";
    public const string Output_WhiteLevel = "WhiteLevel";
    public const string Output_BlackLevel = "BlackLevel";
    public const string Output_IntensityLevel = "Intensity";
    public const string Output_Sharpness = "Sharpness";

    public AutoSettingsStatement (ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_AutoSettingsStatement_DisplayName", "Code_AutoSettingsStatement_Description")
    {
      Category = Translate("Code_StatementCategory_Vision");
      Version = 2;

      AddInputArgument<int>(Argument_CameraNumber, "Code_AutoSettingsStatement_Argument_CameraNumber", Category_configuration, true);
      AddInputArgument<int>(Argument_GainThreshold, "Code_AutoSettingsStatement_Argument_GainThreshold", Category_configuration, true);
      AddInputArgument<int>(Argument_ContrastThreshold, "Code_AutoSettingsStatement_Argument_ContrastThreshold", Category_configuration, true);
      // The tool link is the only input read back in this class, to build the summary text.
      AddInputArgument<VisionToolLink>(Argument_AcquisitionTool, "Code_AutoSettingsStatement_Argument_AcquisitionTool", Category_configuration, true);

      // Outputs are declared as double, while all the numeric inputs above are int.
      AddOutputArgument<double>(Output_WhiteLevel, "Code_AutoSettingsStatement_Output_WhiteLevel");
      AddOutputArgument<double>(Output_BlackLevel, "Code_AutoSettingsStatement_Output_BlackLevel");
      AddOutputArgument<double>(Output_IntensityLevel, "Code_AutoSettingsStatement_Output_IntensityLevel");
      AddOutputArgument<double>(Output_Sharpness, "Code_AutoSettingsStatement_Output_Sharpness");
    }

    public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
    {
      // The summary is just the acquisition tool's name; when no tool link is set, the
      // null-conditional yields null instead of throwing.
      return instance.GetInputArgument<VisionToolLink>(Argument_AcquisitionTool)?.Name;
    }

    public override Guid[] GetResources(StatementInstance instance)
    {
      // A new one-element array is built on each call, naming only the auto-settings resource.
      return new Guid[]{ AutoSettingsResource.ResourceIdentifier };
    }
  }
}
