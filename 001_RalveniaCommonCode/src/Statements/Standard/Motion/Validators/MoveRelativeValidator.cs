/*
 * Validates a relative-move statement instance. When the mode is RelativeToLocation, the Location
 * argument is checked as a location reference. The base validation runs afterwards in every case,
 * and all errors come back in one array with the location errors first.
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
  public class MoveRelativeValidator : StatementValidatorBase
  {
    readonly ILanguageService languageService;

    public MoveRelativeValidator(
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

      // The mode and location are read through the literal strings "Mode" and "Location", which
      // must match the identifiers MoveRelativeStatement registers.
      var mode = statementInstance.GetInputArgument<MoveRelativeMode>("Mode");

      if (mode == MoveRelativeMode.RelativeToLocation)
      {
        var openingErrors = this.ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, "Location");

        outValidationErrors.AddRange(openingErrors);
      }

      // Base validation runs in every mode, so a location error does not stop the other checks.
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
