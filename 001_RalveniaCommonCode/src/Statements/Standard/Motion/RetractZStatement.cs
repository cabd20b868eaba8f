/*
 * Defines a statement with four inputs: a mode, a Z value, a motion profile and a wait flag. It
 * declares itself as version 2 and attaches one resource to every instance. Its text summary picks
 * a translated template from the mode and fills it with the formatted Z value. It does not
 * override IsInputArgumentVisible, so visibility is left to the base class.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
  public class RetractZStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_RetractZ";

    public const string Argument_Mode = "Mode";
    public const string Argument_Z = "Z";
    public const string Argument_Profile = "Profile";
    public const string Argument_WaitMotionDone = "WaitMotionDone";

    public RetractZStatement(
      ILanguageService languageService) :
      base(languageService,
        Statement_Identifier,
        "Code_RetractZStatement_DisplayName",
        "Code_RetractZStatement_Description")
    {
      // Version is set to 2 here, while the other statements in this document leave it unset.
      this.Version = 2;

      this.Category = Translate("Code_StatementCategory_Motion");

      this.AddInputArgument<RetractZMode>(
        Argument_Mode,
        "Code_RetractZStatement_Argument_Mode",
        "Code_InputArgumentCategory_Configuration",
        true);

      this.AddInputArgument<double>(
        Argument_Z,
        "Code_RetractZStatement_Argument_Z",
        "Code_InputArgumentCategory_Operation",
        true);

      this.AddInputArgument<GplProfileLink>(
        Argument_Profile,
        "Code_RetractZStatement_Argument_Profile",
        "Code_InputArgumentCategory_Operation",
        true);

      this.AddInputArgument<bool>(
        Argument_WaitMotionDone,
        "Code_RetractZStatement_Argument_WaitMotionDone",
        "Code_InputArgumentCategory_Operation",
        true);
    }

    public override string StatementArgumentText(
      IStatementRegistry statementRegistry,
      ISequenceState state,
      StatementInstance instance)
    {
      // Every template takes the formatted Z as its only placeholder {0}, so Z is formatted once
      // before the switch. The default branch covers every mode other than the two conditional
      // ones, so no mode yields an empty summary.
      var zValue =
        FormatArgumentText(statementRegistry, state, instance, Argument_Z);

      var mode = instance.GetInputArgument<RetractZMode>(Argument_Mode);

      string outText;
      switch (mode)
      {
        case RetractZMode.OnlyIfBelow:
          outText = "Code_RetractZStatement_IfBelowHeight";
          break;

        case RetractZMode.OnlyIfAbove:
          outText = "Code_RetractZStatement_IfAboveHeight";
          break;

        default:
          outText = "Code_RetractZStatement_ToHeight";
          break;
      }

      return string.Format(Translate(outText), zValue);
    }

    public override Guid[] GetResources(
      StatementInstance instance)
    {
      return new[]
        {
          RetractZResource.ResourceIdentifier
        };
    }
  }
}
