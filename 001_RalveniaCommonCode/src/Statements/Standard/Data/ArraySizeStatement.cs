using System;

using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Data
{
  /// <summary>
  /// Statement to get the size of any GPL array
  /// </summary>
  /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementDefinitionBase" />
  public class ArraySizeStatement : StatementDefinitionBase
  {
    /// <summary>
    /// Unique statement identifier (Must match identifier used in the code generation statement code xml file.
    /// </summary>
    public const string Statement_Identifier = "GPL_ArraySize";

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
    /// Identifier for Output Argument Length
    /// </summary>
    public const string Output_Length = "Length";

    /// <summary>
    /// Identifier for Output Argument LastIndex
    /// </summary>
    public const string Output_LastIndex = "LastIndex";


    /// <summary>
    /// Creates a new <see cref="ArraySizeStatement"/> statement definition.
    /// </summary>
    /// <param name="languageService">Service for looking up and translating language strings.</param>
    public ArraySizeStatement(ILanguageService languageService)
      : base(languageService, Statement_Identifier, "Code_ArraySizeStatement_DisplayName", "Code_ArraySizeStatement_Description")
    {
      // Version is the definition version of this statement.
      Version = 2;

      Category = Translate("Code_StatementCategory_Data");

      AddInputArgument<ArrayType>(Argument_ArrayType, "Code_ArraySizeStatement_Argument_ArrayType", "Code_InputArgumentCategory_Configuration");

      AddInputArgument<GplLocationArrayLink>(Argument_LocationArray, "Code_ArraySizeStatement_Argument_LocationArray", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplNumericVariableArrayLink>(Argument_NumericArray, "Code_ArraySizeStatement_Argument_NumericArray", "Code_InputArgumentCategory_Configuration", false);

      AddInputArgument<GplStringVariableArrayLink>(Argument_StringArray, "Code_ArraySizeStatement_Argument_StringArray", "Code_InputArgumentCategory_Configuration", false);

      // The pallet array label reuses the ArrayCopy translation key rather than an ArraySize key.
      AddInputArgument<GplPalletArrayLink>(Argument_PalletArray, "Code_ArrayCopyStatement_Argument_PalletArray", "Code_InputArgumentCategory_Configuration", false);

      // Length and LastIndex are two separate integer outputs that report the array's size.
      AddOutputArgument<int>(Output_Length, "Code_ArraySizeStatement_Output_Length");

      AddOutputArgument<int>(Output_LastIndex, "Code_ArraySizeStatement_Output_LastIndex");

    }

    /// <summary>
    /// Returns true if the given input argument is visible based on the state of this instance
    /// </summary>
    /// <param name="argumentIdentifier">Unique argument identifier</param>
    /// <param name="instance">Statement instance</param>
    /// <returns>True if the argument is visible</returns>
    public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
    {
      // The array type is always visible because it decides which one array link is shown.
      if (argumentIdentifier == Argument_ArrayType)
      {
        return true;
      }

      ArrayType arrayType = instance.GetInputArgument<ArrayType>(Argument_ArrayType);

      bool visible = false;

      // Exactly one array link is visible for a known type. An unhandled type hides all of them.
      switch (arrayType)
      {
        case ArrayType.Location:
          {
            visible = argumentIdentifier == Argument_LocationArray;
            break;
          }
        case ArrayType.String:
          {
            visible = argumentIdentifier == Argument_StringArray;
            break;
          }
        case ArrayType.Numeric:
          {
            visible = argumentIdentifier == Argument_NumericArray;
            break;
          }
        case ArrayType.Pallet:
          {
            visible = argumentIdentifier == Argument_PalletArray;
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
      // The text comes only from the link that matches the current type, so a stale link for
      // another type never appears.
      ArrayType arrayType = instance.GetInputArgument<ArrayType>(Argument_ArrayType);

      LinkableType array = null;

      switch (arrayType)
      {
        case ArrayType.Location:
          {
            array = instance.GetInputArgument<GplLocationArrayLink>(Argument_LocationArray);
            break;
          }
        case ArrayType.String:
          {
            array = instance.GetInputArgument<GplStringVariableArrayLink>(Argument_StringArray);
            break;
          }
        case ArrayType.Numeric:
          {
            array = instance.GetInputArgument<GplNumericVariableArrayLink>(Argument_NumericArray);
            break;
          }
        case ArrayType.Pallet:
          {
            array = instance.GetInputArgument<GplPalletArrayLink>(Argument_PalletArray);
            break;
          }
      }

      // The display is just the array name, or translated placeholder text when no array is
      // linked.
      return array == null ? Translate("Code_ArraySizeStatement_UndefinedArray") : array.Name;

    }
  }
}
