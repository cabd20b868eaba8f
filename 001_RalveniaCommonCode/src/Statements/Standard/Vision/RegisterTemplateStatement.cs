/*
 * Defines a vision statement that registers a template from a template link, a pick offset
 * location, a gripper close position and an int template identifier, all in the configuration
 * group and with no outputs. Its summary shows the template name and identifier, and its resource
 * list names the object finder, vision and gripper variables resources.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Vision.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Standard.Gripper.Resources;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
  public class RegisterTemplateStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_RegisterTemplate";

    public const string Argument_TemplateName = "TemplateName";
    public const string Argument_PickOffset = "PickOffset";
    public const string Argument_TemplateIdentifier = "TemplateIdentifier";
    public const string Argument_GripperClosePosition = "GripperClosePosition";

    public RegisterTemplateStatement (ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_RegisterTemplateStatement_DisplayName", "Code_RegisterTemplateStatement_Description")
    {
      Category = Translate("Code_StatementCategory_Vision");

      AddInputArgument<VisionTemplateLink>(Argument_TemplateName, "Code_RegisterTemplateStatement_Argument_TemplateName", Category_configuration, true);
      AddInputArgument<GplLocationLink>(Argument_PickOffset, "Code_RegisterTemplateStatement_Argument_PickOffset", Category_configuration, true);
      AddInputArgument<double>(Argument_GripperClosePosition, "Code_RegisterTemplateStatement_Argument_GripperClosePosition", Category_configuration, true);
     // The identifier is read back as a raw int for the summary; its key string matches the
     // TemplateIdentifier output of GetTemplateLocationStatement.
     AddInputArgument<int>(Argument_TemplateIdentifier, "Code_RegisterTemplateStatement_Argument_TemplateIdentifier", Category_configuration, true);
    }

    public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
    {
      // A missing template link falls back to translated placeholder text instead of null.
      string templateName = instance.GetInputArgument<VisionTemplateLink>(Argument_TemplateName)?.Name ?? Translate("Code_RegisterTemplateStatement_UndefinedTemplate");
      int templateIdentifier = instance.GetInputArgument<int>(Argument_TemplateIdentifier);
      // The format is a fixed literal, not translated: a template named "Bolt" with identifier 7
      // gives "Bolt = 7".
      return string.Format("{0} = {1}", templateName, templateIdentifier);
    }

    public override Guid[] GetResources(StatementInstance instance)
    {
      // These are the same first three resources GetTemplateLocationStatement lists, without its
      // stereo and utility sources.
      return new Guid[]
      {
        ObjectFinderRefineResource.ResourceIdentifier,
        PvVisionResource.ResourceIdentifier,
        GripperVariablesResource.ResourceIdentifier
      };
    }
  }
}
