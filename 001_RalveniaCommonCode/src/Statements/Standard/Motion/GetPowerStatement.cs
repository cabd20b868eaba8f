/*
 * Defines a robot-category statement with no inputs and one integer output, registered under the
 * identifier and the translated name and description passed to the base class.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
  public class GetPowerStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_GetPower";

    public const string Output_PowerState = "PowerState";

    public GetPowerStatement(
      ILanguageService languageService) :
      base(languageService,
        Statement_Identifier,
        "Code_GetPowerStatement_DisplayName",
        "Code_GetPowerStatement_Description")
    {
      this.Category = Translate("Code_StatementCategory_Robot");

      // The output is declared as an int, so a sequence reading it gets a numeric power state.
      this.AddOutputArgument<int>(
        Output_PowerState,
        "Code_GetPowerStatement_Output_PowerState");
    }
  }
}
