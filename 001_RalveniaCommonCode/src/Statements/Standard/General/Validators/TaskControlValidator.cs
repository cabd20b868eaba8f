/*
 * Validates a task control statement by checking the "Sequence" method link only when the mode is
 * Start, the same mode in which TaskControlStatement shows that input.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core.Language;
using System.Collections.Generic;

namespace Ralvenia.Common.Code.Statements.Standard.General.Validators
{
    public class TaskControlValidator : StatementValidatorBase
    {
        /// <summary>
        /// The service that will be used to get translation data from
        /// </summary>
        private readonly ILanguageService languageService;

        public TaskControlValidator(ILanguageService languageService) : base(languageService)
        {
            this.languageService = languageService;
        }

        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();

            var mode = statementInstance.GetInputArgument<TaskControlMode>("Mode");

            // For Pause, Resume, Abort or any other mode the list stays empty and an empty array
            // is returned.
            if (mode == TaskControlMode.Start) 
            {
                // ValidateReference checks the stored GplMethodLink under the Sequence identifier,
                // and its errors are passed back unchanged.
                var methodErrors = ValidateReference<GplMethodLink>(statement, sequence, state, statementInstance, "Sequence");
                errors.AddRange(methodErrors);
            }

            return errors.ToArray();
        }
    }
}
