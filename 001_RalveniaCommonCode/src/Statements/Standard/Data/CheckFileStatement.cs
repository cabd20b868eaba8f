using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.Statements.Standard.Data.Resources;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Data
{

  /// <summary>
  /// Statement definition for checking if a file exists on the robot
  /// </summary>
  /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementDefinitionBase" />
  public class CheckFileStatement : StatementDefinitionBase
  {
    /// <summary>
    /// Unique statement identifier (Must match identifier used in the generator)
    /// </summary>
    public const string Statement_Identifier = "GPL_CheckFile";

    /// <summary>
    /// Input argument Identifier for file name
    /// </summary>
    public const string Argument_FileName = "FileName";

    /// <summary>
    /// Output argument Identifier for file state
    /// </summary>
    public const string Output_FileState = "FileState";

    /// <summary>
    /// Creates a new <see cref="CheckFileStatement"/> statement definition.
    /// </summary>
    /// <param name="languageService">Service for looking up and translating language strings.</param>
    public CheckFileStatement(ILanguageService languageService)
      : base(languageService, Statement_Identifier, "Code_CheckFileStatement_DisplayName", "Code_CheckFileStatement_Description")
    {
      // No Version is set here, unlike the array statements.
      Category = Translate("Code_StatementCategory_Data");

      // The file name is a plain string argument, not a link, so it is shown exactly as entered.
      AddInputArgument<string>(Argument_FileName, "Code_CheckFileStatement_Argument_FileName", "Code_InputArgumentCategory_Configuration");

      // FileState is an integer output. Its values are produced by the generated code, not by this
      // definition.
      AddOutputArgument<int>(Output_FileState, "Code_CheckFileStatement_Output_FileState");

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

      // The display text is the raw file name with no placeholder, so an unset name can give null
      // or empty text.
      return instance.GetInputArgument<string>(Argument_FileName);

    }

    /// <summary>
    /// Returns all resource identifiers required for code generation and execution.
    /// </summary>
    /// <param name="instance">Statement instance</param>
    /// <returns>Resource identifiers</returns>
    public override Guid[] GetResources(StatementInstance instance)
    {

      // Check, load and save all require the same DataManager resource.
      return new Guid[] { DataManagerResources.ResourceIdentifier };
    }
  }
}
