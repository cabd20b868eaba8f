/*
 * Defines a pallet-index statement whose mode chooses between setting explicit row, column and
 * layer indices, advancing to the next index, or resetting. The pallet link and the mode are
 * always shown. The three integer indices are shown only when setting an index. The text summary
 * names the pallet and, for SetIndex, the three formatted indices.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
  public class PalletIndexStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_PalletIndex";

    public const string Argument_Mode = "Mode";
    public const string Argument_Pallet = "Pallet";
    public const string Argument_RowIndex = "RowIndex";
    public const string Argument_ColumnIndex = "ColumnIndex";
    public const string Argument_LayerIndex = "LayerIndex";

    public PalletIndexStatement(
      ILanguageService languageService) :
      base(languageService,
        Statement_Identifier,
        "Code_PalletIndexStatement_DisplayName",
        "Code_PalletIndexStatement_Description")
    {
      this.Category = Translate("Code_StatementCategory_Motion");

      //--- Configuration

      this.AddInputArgument<PalletIndexMode>(
        Argument_Mode,
        "Code_PalletIndexStatement_Argument_Mode",
        "Code_InputArgumentCategory_Configuration",
        true);

      this.AddInputArgument<GplPalletLink>(
        Argument_Pallet,
        "Code_PalletIndexStatement_Argument_Pallet",
        "Code_InputArgumentCategory_Configuration",
        true);

      // Row, column and layer are integer inputs, and this class places no range check on them.
      this.AddInputArgument<int>(
        Argument_RowIndex,
        "Code_PalletIndexStatement_Argument_RowIndex",
        "Code_InputArgumentCategory_Configuration",
        true);

      this.AddInputArgument<int>(
        Argument_ColumnIndex,
        "Code_PalletIndexStatement_Argument_ColumnIndex",
        "Code_InputArgumentCategory_Configuration",
        true);

      this.AddInputArgument<int>(
        Argument_LayerIndex,
        "Code_PalletIndexStatement_Argument_LayerIndex",
        "Code_InputArgumentCategory_Configuration",
        true);
    }

    /// <summary>
    /// Returns true for Mode and Pallet in every mode. The indices are visible only for SetIndex,
    /// so NextIndex, Reset or any other mode hides them. For example, ColumnIndex is visible with
    /// SetIndex and hidden with Reset.
    /// </summary>
    public override bool IsInputArgumentVisible(
      string argumentIdentifier,
      StatementInstance instance)
    {
      if (argumentIdentifier == Argument_Mode)
        return true;

      if (argumentIdentifier == Argument_Pallet)
        return true;

      var isVisible = false;

      var mode = instance.GetInputArgument<PalletIndexMode>(Argument_Mode);

      if (mode == PalletIndexMode.SetIndex)
      {
        isVisible =
          argumentIdentifier == Argument_RowIndex ||
          argumentIdentifier == Argument_ColumnIndex ||
          argumentIdentifier == Argument_LayerIndex;
      }

      return
        isVisible;
    }

    /// <summary>
    /// The pallet name falls back to the translated undefined-pallet text when the link or its Name
    /// is null. It is computed before the switch because every mode uses it. An unhandled mode
    /// returns an empty string.
    /// </summary>
    public override string StatementArgumentText(
      IStatementRegistry statementRegistry,
      ISequenceState state,
      StatementInstance instance)
    {
      var outText = string.Empty;

      var palletText =
        instance.GetInputArgument<GplPalletLink>(Argument_Pallet)?.Name ??
        Translate("Code_PalletIndexStatement_UndefinedPallet");

      var mode = instance.GetInputArgument<PalletIndexMode>(Argument_Mode);

      switch (mode)
      {
        case PalletIndexMode.SetIndex:

          // Each index is passed through FormatArgumentText, which also receives the registry and
          // the sequence state, instead of being read as a plain int.
          var rowIndex =
            FormatArgumentText(statementRegistry, state, instance, Argument_RowIndex);

          var columnIndex =
            FormatArgumentText(statementRegistry, state, instance, Argument_ColumnIndex);

          var layerIndex =
            FormatArgumentText(statementRegistry, state, instance, Argument_LayerIndex);

          // The template gets the pallet, row, column and layer as {0} to {3}, in that order.
          outText = string.Format(
            Translate("Code_PalletIndexStatement_SetIndex"),
            palletText,
            rowIndex,
            columnIndex,
            layerIndex);

          break;

        case PalletIndexMode.NextIndex:

          outText = string.Format(
            Translate("Code_PalletIndexStatement_NextIndex"),
            palletText);

          break;

        case PalletIndexMode.Reset:

          outText = string.Format(
            Translate("Code_PalletIndexStatement_Reset"),
            palletText);

          break;
      }

      return
        outText;
    }
  }
}
