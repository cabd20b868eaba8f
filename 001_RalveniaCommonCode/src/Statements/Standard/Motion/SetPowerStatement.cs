/*
 * Defines a robot-category power statement with a single boolean input. Its summary text is just
 * that input, formatted by the base class.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
  public class SetPowerStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_SetPower";

    public const string Argument_Enable = "Enable";

    public SetPowerStatement(
      ILanguageService languageService) :
      base(languageService,
        Statement_Identifier,
        "Code_SetPowerStatement_DisplayName",
        "Code_SetPowerStatement_Description")
    {
      this.Category = Translate("Code_StatementCategory_Robot");

      this.AddInputArgument<bool>(
        Argument_Enable,
        "Code_SetToolStatement_Argument_Enable",
        "Code_InputArgumentCategory_Configuration",
        true);
    }

    /// <summary>
    /// No template wraps the value: the summary is exactly the Enable argument as formatted by
    /// FormatArgumentText with the registry, the state and the instance.
    /// </summary>
    public override string StatementArgumentText(
      IStatementRegistry statementRegistry,
      ISequenceState state,
      StatementInstance instance)
    {
      return
        FormatArgumentText(
          statementRegistry,
          state,
          instance,
          Argument_Enable);
    }
  }
}
