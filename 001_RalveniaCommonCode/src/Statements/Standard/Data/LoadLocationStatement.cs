using System;
using System.Linq;

using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Standard.Data.Resources;

namespace Ralvenia.Common.Code.Statements.Standard.Data
{
  /// <summary>
  /// Statement definition for loading a GPL location from a formatted file on the robot 
  /// or network location
  /// </summary>
  /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementDefinitionBase" />
  public class LoadLocationStatement : StatementDefinitionBase
  {
    /// <summary>
    /// Unique statement identifier (Must match identifier used in the generator)
    /// </summary>
    public const string Statement_Identifier = "GPL_LoadLocation";

    /// <summary>
    /// Input argument Identifier for location
    /// </summary>
    public const string Argument_Location = "Location";

    /// <summary>
    /// Input argument Identifier for file name
    /// </summary>
    public const string Argument_FileName = "FileName";


    /// <summary>
    /// Creates a new <see cref="LoadLocationStatement"/> statement definition.
    /// </summary>
    /// <param name="languageService">Service for looking up and translating language strings.</param>
    public LoadLocationStatement(ILanguageService languageService)
      : base(languageService, Statement_Identifier, "Code_LoadLocationStatement_DisplayName", "Code_LoadLocationStatement_Description")
    {
      // No Version is set here, unlike the array statements.
      Category = Translate("Code_StatementCategory_Data");

      AddInputArgument<GplLocationLink>(Argument_Location, "Code_LoadLocationStatement_Argument_Location", "Code_InputArgumentCategory_Configuration");

      AddInputArgument<string>(Argument_FileName, "Code_LoadLocationStatement_Argument_FileName", "Code_InputArgumentCategory_Configuration");
    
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

      // A missing location link falls back to translated placeholder text through the
      // null-conditional chain.
      string location = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ?? Translate("Code_LoadLocationStatement_UndefinedLocation");

      // The file name has no fallback and is formatted exactly as entered.
      string fileName = instance.GetInputArgument<string>(Argument_FileName);

      // The translated format string receives the location as {0} and the file name as {1}.
      return string.Format(Translate("Code_LoadLocationStatement_LoadFromFile"), location, fileName);
    }

    /// <summary>
    /// Returns all resource identifiers required for code generation and execution.
    /// </summary>
    /// <param name="instance">Statement instance</param>
    /// <returns>Resource identifiers</returns>
    public override Guid[] GetResources(StatementInstance instance)
    {

      // The same resource is returned whatever the file name or location.
      return new Guid[] {  DataManagerResources.ResourceIdentifier };
    }
  }
}
