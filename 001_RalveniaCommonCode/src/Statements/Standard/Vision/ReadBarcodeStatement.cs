/*
 * Defines a vision statement that reads barcodes. A process and tool pair selects the reader,
 * settling time, picture location and profile form the motion group, and a string variable array
 * link in the output group is paired with an int BarcodeCount output. The summary formats the
 * process and picture location names. The resource list pairs the barcode resource with the move
 * resource from the Motion namespace.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
  public class ReadBarcodeStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_ReadBarcode";

    /// <summary>
    /// The vision process for this barcode reader
    /// </summary>
    public const string Argument_VisionProcess = "Process";
    /// <summary>
    /// The target vision tool
    /// </summary>
    public const string Argument_VisionTool = "Tool";

    public const string Argument_SettlingTime = "SettlingTime";
    /// <summary>
    /// The key string is "PictureLocation", not "Location", so instance lookups must go through
    /// this constant rather than a literal.
    /// </summary>
    public const string Argument_Location = "PictureLocation";
    public const string Argument_Profile = "Profile";
    public const string Argument_Variable = "Variable";

    public const string Output_BarcodeCount = "BarcodeCount";

    public ReadBarcodeStatement (ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_ReadBarcodeStatement_DisplayName", "Code_ReadBarcodeStatement_Description")
    {
      Version = 3;
      Category = Translate("Code_StatementCategory_Vision");

      AddInputArgument<VisionProcessLink>(Argument_VisionProcess, "Code_ReadBarcodeStatement_Argument_VisionProcess", Category_visionLinks, true);
      // The tool is constrained by the process argument declared just above, tool identifier
      // first.
      AddInputArgument<VisionToolLink>(Argument_VisionTool, "Code_ReadBarcodeStatement_Argument_VisionTool", Category_visionLinks, true, new InputArgumentVisionToolProcessConstraint(Argument_VisionTool, Argument_VisionProcess));

      AddInputArgument<int>(Argument_SettlingTime, "Code_ReadBarcodeStatement_Argument_SettlingTime", Category_motion, true);
      AddInputArgument<GplLocationLink>(Argument_Location, "Code_ReadBarcodeStatement_Argument_Location", Category_motion, true);
      AddInputArgument<GplProfileLink>(Argument_Profile, "Code_ReadBarcodeStatement_Argument_Profile", Category_motion, true);

      // The output target is an array link of string variables, alongside the int BarcodeCount
      // output below.
      AddInputArgument<GplStringVariableArrayLink>(Argument_Variable, "Code_ReadBarcodeStatement_Argument_Variable", Category_output, true);

      AddOutputArgument<int>(Output_BarcodeCount, "Code_ReadBarcodeStatement_Output_BarcodeCount");
    }

    public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
    {
      var process = instance.GetInputArgument<VisionProcessLink>(Argument_VisionProcess);
      var location = instance.GetInputArgument<GplLocationLink>(Argument_Location);
      // Names from unset links are passed to string.Format as null, which renders them as empty
      // text. There is no placeholder fallback as in GetTemplateLocationStatement.
      return string.Format(Translate("Code_ReadBarcodeStatement_ArgumentText"), process?.Name, location?.Name);
    }

    public override Guid[] GetResources(StatementInstance instance)
    {
      // Two identifiers: the barcode resource and MoveResource from the Motion namespace, matching
      // the motion-group inputs declared above.
      return new Guid[]
             {
               ReadBarcodeResource.ResourceIdentifier,
               MoveResource.ResourceIdentifier
             };
    }
  }
}
