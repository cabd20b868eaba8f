/*
 * Validates a shift-location statement instance. The Location argument is checked as a location
 * reference only in RelativeToLocation mode. The base validation runs in every case, and both sets
 * of errors are returned together with the reference errors first.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System.Collections.Generic;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Validators
{
  public class ShiftLocationValidator : StatementValidatorBase
  {
    readonly ILanguageService languageService;

    public ShiftLocationValidator(
      ILanguageService languageService) :
      base(languageService)
    {
      this.languageService = languageService;
    }

    protected override ValidationError[] OnValidate(
      StatementDefinitionBase statement,
      GplSequence sequence,
      ISequenceState state,
      StatementInstance statementInstance)
    {
      var outValidationErrors = new List<ValidationError>();

      // Mode and Location are looked up by literal identifiers, so they must match the names under
      // which the statement registers those arguments.
      var mode = statementInstance.GetInputArgument<ShiftLocationMode>("Mode");

      if(mode== ShiftLocationMode.RelativeToLocation)
      {
        var openingErrors = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, "Location");

        outValidationErrors.AddRange(openingErrors);
      }

      // The base check runs after the reference check, which fixes the order of the errors;
      // neither check is ever skipped because of the other.
      var baseValidationErrors =
        base.OnValidate(
          statement,
          sequence,
          state,
          statementInstance);

      outValidationErrors.AddRange(baseValidationErrors);

      return
        outValidationErrors.ToArray();
    }
  }
}
