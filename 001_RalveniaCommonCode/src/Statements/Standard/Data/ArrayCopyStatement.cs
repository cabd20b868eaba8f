using System;
using System.Linq;

using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Standard.Data.Resources;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes;

namespace Ralvenia.Common.Code.Statements.Standard.Data
{
  /// <summary>
  /// Statement to copy a GPL variable to and from an GPL Array
  /// </summary>
  /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementDefinitionBase" />
  public class ArrayCopyStatement : StatementDefinitionBase
  {
    /// <summary>
    /// Unique statement identifier (Must match identifier used in the code generation statement code xml file.
    /// </summary>
    public const string Statement_Identifier = "GPL_ArrayCopy";

    /// <summary>
    /// Identifier for mode argument
    /// </summary>
    public const string Argument_Mode = "Mode";

    /// <summary>
    /// Identifier for array type argument
    /// </summary>
    public const string Argument_ArrayType = "ArrayType";

    /// <summary>
    /// Identifier for location array argument
    /// </summary>
    public const string Argument_LocationArray = "LocationArray";

    /// <summary>
    /// Identifier for numeric array argument
    /// </summary>
    public const string Argument_NumericArray = "NumericArray";

    /// <summary>
    /// Identifier for string array argument
    /// </summary>
    public const string Argument_StringArray = "StringArray";

    /// <summary>
    /// Identifier for pallet array argument
    /// </summary>
    public const string Argument_PalletArray = "PalletArray";

    /// <summary>
    /// Identifier for index argument
    /// </summary>
    public const string Argument_Index = "Index";

    /// <summary>
    /// Identifier for location variable argument
    /// </summary>
    public const string Argument_LocationVariable = "LocationVariable";

    /// <summary>
    /// Identifier for numeric variable argument
    /// </summary>
    public const string Argument_NumericVariable = "NumericVariable";

    /// <summary>
    /// Identifier for string variable argument
    /// </summary>
    public const string Argument_StringVariable = "StringVariable";

    /// <summary>
    /// Identifier for pallet variable argument
    /// </summary>
    public const string Argument_PalletVariable = "PalletVariable";

    /// <summary>
    /// Creates a new <see cref="ArrayCopyStatement"/> statement definition.
    /// </summary>
    /// <param name="languageService">Service for looking up and translating language strings.</param>
    public ArrayCopyStatement(ILanguageService languageService)
      : base(languageService, Statement_Identifier, "Code_ArrayCopyStatement_DisplayName", "Code_ArrayCopyStatement_Description")
    {
      // Version is the definition version of this statement.
      Version = 3;

      Category = Translate("Code_StatementCategory_Data");

      AddInputArgument<ArrayCopyMode>(Argument_Mode, "Code_ArrayCopyStatement_Argument_Mode", "Code_InputArgumentCategory_Configuration");

      AddInputArgument<ArrayType>(Argument_ArrayType, "Code_ArrayCopyStatement_Argument_ArrayType", "Code_InputArgumentCategory_Configuration");

      // Each array and variable argument is registered with false as the last parameter. Only the
      // links that match the selected array type are shown.
      AddInputArgument<GplLocationArrayLink>(Argument_LocationArray, "Code_ArrayCopyStatement_Argument_LocationArray", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplNumericVariableArrayLink>(Argument_NumericArray, "Code_ArrayCopyStatement_Argument_NumericArray", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplStringVariableArrayLink>(Argument_StringArray, "Code_ArrayCopyStatement_Argument_StringArray", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplPalletArrayLink>(Argument_PalletArray, "Code_ArrayCopyStatement_Argument_PalletArray", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<int>(Argument_Index, "Code_ArrayCopyStatement_Argument_Index", "Code_InputArgumentCategory_Configuration");

      AddInputArgument<GplLocationLink>(Argument_LocationVariable, "Code_ArrayCopyStatement_Argument_LocationVariable", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplNumericVariableLink>(Argument_NumericVariable, "Code_ArrayCopyStatement_Argument_NumericVariable", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplStringVariableLink>(Argument_StringVariable, "Code_ArrayCopyStatement_Argument_StringVariable", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplPalletLink>(Argument_PalletVariable, "Code_ArrayCopyStatement_Argument_PalletVariable", "Code_InputArgumentCategory_Configuration", false);
    }

    /// <summary>
    /// Returns true if the given input argument is visible based on the state of this instance
    /// </summary>
    /// <param name="argumentIdentifier">Unique argument identifier</param>
    /// <param name="instance">Statement instance</param>
    /// <returns>True if the argument is visible</returns>
    public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
    {
      // Mode, array type and index apply to every array type, so they are always visible.
      if (argumentIdentifier == Argument_Mode || argumentIdentifier == Argument_ArrayType || argumentIdentifier == Argument_Index)
      {
        return true;
      }

      ArrayType arrayType = instance.GetInputArgument<ArrayType>(Argument_ArrayType);

      bool visible = false;

      // Only the array and variable pair that matches the selected type is visible. An ArrayType
      // value without a case here hides both.
      switch (arrayType)
      {
        case ArrayType.Location:
          {
            visible = argumentIdentifier == Argument_LocationArray || argumentIdentifier == Argument_LocationVariable;
            break;
          }
        case ArrayType.String:
          {
            visible = argumentIdentifier == Argument_StringArray || argumentIdentifier == Argument_StringVariable;
            break;
          }
        case ArrayType.Numeric:
          {
            visible = argumentIdentifier == Argument_NumericArray || argumentIdentifier == Argument_NumericVariable;
            break;
          }
        case ArrayType.Pallet:
          {
            visible = argumentIdentifier == Argument_PalletArray || argumentIdentifier == Argument_PalletVariable;
            break;
          }
      }

      return visible;
    }

    /// <summary>
    /// Returns a string to be used as the text representation of this statement instance.
    /// </summary>
    /// <param name="statementRegistry">Statement registry</param>
    /// <param name="state">Current sequence state</param>
    /// <param name="instance">Statement instance for which the argument text is required</param>
    /// <returns>Summary argument text</returns>
    public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
    {
      // The display text uses the same type switch as visibility, so links left over from another
      // type are ignored.
      ArrayType arrayType = instance.GetInputArgument<ArrayType>(Argument_ArrayType);

      LinkableType array = null;

      LinkableType variable = null;

      switch (arrayType)
      {
        case ArrayType.Location:
          {
            array = instance.GetInputArgument<GplLocationArrayLink>(Argument_LocationArray);

            variable = instance.GetInputArgument<GplLocationLink>(Argument_LocationVariable);

            break;
          }
        case ArrayType.String:
          {
            array = instance.GetInputArgument<GplStringVariableArrayLink>(Argument_StringArray);

            variable = instance.GetInputArgument<GplStringVariableLink>(Argument_StringVariable);

            break;
          }
        case ArrayType.Numeric:
          {
            array = instance.GetInputArgument<GplNumericVariableArrayLink>(Argument_NumericArray);

            variable = instance.GetInputArgument<GplNumericVariableLink>(Argument_NumericVariable);

            break;
          }
        case ArrayType.Pallet:
          {
            array = instance.GetInputArgument<GplPalletArrayLink>(Argument_PalletArray);

            variable = instance.GetInputArgument<GplPalletLink>(Argument_PalletVariable);

            break;
          }
      }

      // An unset link shows translated placeholder text instead of throwing, so a half-configured
      // statement can still be displayed.
      string arrayName = array == null ? Translate("Code_ArrayCopyStatement_UndefinedArray") : array.Name;
      string variableName = variable == null ? Translate("Code_ArrayCopyStatement_UndefinedVariable") : variable.Name;

      // The index is formatted through the registry and state, so it can show an expression rather
      // than a raw number.
      string index = FormatArgumentText(statementRegistry, state, instance, Argument_Index);

      ArrayCopyMode mode = instance.GetInputArgument<ArrayCopyMode>(Argument_Mode);

      // Any mode other than ToArray is shown as a read from the array. For example, reading gives
      // "v = a[2]", while ToArray gives "a[2] = v".
      if (mode != ArrayCopyMode.ToArray)
      {
        return variableName + " = " + arrayName + "[" + index + "]";
      }

      return arrayName + "[" + index + "] = " + variableName;


    }

    /// <summary>
    /// Returns all resource identifiers required for code generation and execution.
    /// </summary>
    /// <param name="instance">Statement instance</param>
    /// <returns>Resource identifiers</returns>
    public override Guid[] GetResources(StatementInstance instance)
    {

      // The same resource is returned for every instance, whatever the array type or mode.
      return new Guid[] { ArrayCopyResources.ResourceIdentifier };
    }
  }
}
