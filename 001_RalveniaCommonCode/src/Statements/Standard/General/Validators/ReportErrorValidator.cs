/*
 * Validates a report-error statement. It keeps every error from the base validation and, in
 * Default or WebDialog mode, requires at least one of the four Allow flags to be set.
 */
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Standard.General.Validators
{
    public class ReportErrorValidator : StatementValidatorBase
    {
        /// <summary>
        /// The service that will be used to get translation data from
        /// </summary>
        private readonly ILanguageService languageService;

        public ReportErrorValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();


            // Base errors are added first, so the mode-specific errors follow them in the returned
            // array.
            errors.AddRange(base.OnValidate(statement, sequence, state, statementInstance));

           

            var mode = statementInstance.GetInputArgument<ErrorReportingMode>("Mode");

            if (mode == ErrorReportingMode.Default || mode == ErrorReportingMode.WebDialog)
            {
                var argumentNames = new List<string> { "AllowRetry", "AllowProceed", "AllowSkip", "AllowAbort" };


                // The check passes if any flag is true. For example, all four false adds four
                // not-defined errors, one per flag, while allowing only Skip adds none.
                if (!argumentNames.Any((string a) => { return statementInstance.GetInputArgument<bool>(a); }))
                {
                    foreach (var argumentName in argumentNames)
                    {
                        // FindInputArgument supplies the definition of each flag so the error
                        // points at that argument.
                        var notDefined = statement.FindInputArgument(argumentName);
                        errors.Add(new Definition.Inputs.InputArgumentNotDefinedValidationError(languageService, sequence, state, statementInstance, notDefined));
                    }
                }
            }

            return errors.ToArray();
        }


    }
}
