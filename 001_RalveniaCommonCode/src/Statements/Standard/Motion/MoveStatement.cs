/*
 * Defines a move-to-location statement with three modes: plain move, approach, and approach
 * followed by move. IsInputArgumentVisible and StatementArgumentText both read the mode from the
 * instance. The first uses it to decide which inputs are shown, the second to pick the translated
 * summary template. A single resource is attached to each instance.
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
  public class MoveStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_Move";

    public const string Argument_Location = "Location";
    public const string Argument_Profile = "Profile";
    public const string Argument_Mode = "Mode";
    public const string Argument_Height = "Height";
    public const string Argument_ApproachMode = "ApproachMode";
    public const string Argument_WaitMotionDone = "WaitMotionDone";

    public MoveStatement(
      ILanguageService languageService) :
      base(
        languageService,
        Statement_Identifier,
        "Code_MoveStatement_DisplayName",
        "Code_MoveStatement_Description")
    {
      this.Category = Translate("Code_StatementCategory_Motion");

      //--- Operation

      this.AddInputArgument<GplLocationLink>(
        Argument_Location,
        "Code_MoveStatement_Argument_Location",
        "Code_InputArgumentCategory_Operation",
        true);

      this.AddInputArgument<GplProfileLink>(
        Argument_Profile,
        "Code_MoveStatement_Argument_Profile",
        "Code_InputArgumentCategory_Operation",
        true);

      //--- Configuration

      this.AddInputArgument<MoveMode>(
        Argument_Mode,
        "Code_MoveStatement_Argument_Mode",
        "Code_InputArgumentCategory_Configuration",
        true);

      this.AddInputArgument<bool>(
        Argument_WaitMotionDone,
        "Code_MoveStatement_Argument_WaitMotionDone",
        "Code_InputArgumentCategory_Operation",
        true);

      //--- Offset

      this.AddInputArgument<double>(
        Argument_Height,
        "Code_MoveStatement_Argument_Height",
        "Code_InputArgumentCategory_Offset",
        true);

      // Height and ApproachMode sit in the offset category and are shown only in the two approach
      // modes.
      this.AddInputArgument<MoveApproachMode>(
        Argument_ApproachMode,
        "Code_MoveStatement_Argument_ApproachMode",
        "Code_InputArgumentCategory_Offset",
        true);
    }

    /// <summary>
    /// Mode is the only argument visible unconditionally. Both approach modes show the same five
    /// arguments, which adds Height and ApproachMode to the three that Move shows. A mode with no
    /// case hides everything except Mode.
    /// </summary>
    public override bool IsInputArgumentVisible(
      string argumentIdentifier,
      StatementInstance instance)
    {
      if (argumentIdentifier == Argument_Mode)
        return true;

      var isVisible = false;

      var mode = instance.GetInputArgument<MoveMode>(Argument_Mode);

      switch (mode)
      {
        case MoveMode.Approach:

          isVisible =
            argumentIdentifier == Argument_Location ||
            argumentIdentifier == Argument_Profile ||
            argumentIdentifier == Argument_Height ||
            argumentIdentifier == Argument_WaitMotionDone ||
            argumentIdentifier == Argument_ApproachMode;

          break;

        case MoveMode.ApproachAndMove:

          isVisible =
            argumentIdentifier == Argument_Location ||
            argumentIdentifier == Argument_Profile ||
            argumentIdentifier == Argument_Height || 
            argumentIdentifier == Argument_WaitMotionDone ||
            argumentIdentifier == Argument_ApproachMode;

          break;

        case MoveMode.Move:

          isVisible =
            argumentIdentifier == Argument_Location ||
            argumentIdentifier == Argument_Profile ||
            argumentIdentifier == Argument_WaitMotionDone;

          break;
      }

      return
        isVisible;
    }

    /// <summary>
    /// The location falls back to the translated undefined text when the link or its Name is null.
    /// Height is formatted before the switch, so it is computed even in Move mode, whose template
    /// takes only the location.
    /// </summary>
    public override string StatementArgumentText(
      IStatementRegistry statementRegistry,
      ISequenceState state,
      StatementInstance instance)
    {
      var mode = instance.GetInputArgument<MoveMode>(Argument_Mode);

      var location =
        instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ??
        Translate("Code_MoveStatement_UndefinedLocation");

      var heightValue =
        FormatArgumentText(statementRegistry, state, instance, Argument_Height);

      var outText = string.Empty;
      switch (mode)
      {
        // Both approach templates take the location as {0} and the formatted height as {1}.
        case MoveMode.Approach:

          outText = string.Format(
            Translate("Code_MoveStatement_ApproachLocation"),
            location,
            heightValue);

          break;

        case MoveMode.ApproachAndMove:

          outText = string.Format(
            Translate("Code_MoveStatement_ApproachMoveLocation"),
            location,
            heightValue);

          break;

        // The Move template uses only {0}. A mode with no case yields an empty summary.
        case MoveMode.Move:

          outText = string.Format(
            Translate("Code_MoveStatement_ToLocation"),
            location);

          break;
      }

      return outText;
    }

    /// <summary>
    /// The same resource is returned for every instance, and the argument is not read.
    /// </summary>
    public override Guid[] GetResources(
      StatementInstance instance)
    {
      return new[]
      {
        MoveResource.ResourceIdentifier
      };
    }
  }
}
