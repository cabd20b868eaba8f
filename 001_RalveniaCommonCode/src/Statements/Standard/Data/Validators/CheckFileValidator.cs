#region Using Directives

using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;

using System.Collections.Generic;

using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Code.Statements.Instances;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Data.Validators
{
    /// <summary>
    /// The CheckFileValidator class is used to validate the <see cref="CheckFileStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidatorBase">the StatementValidatorBase class</seealso>
    public class CheckFileValidator : StatementValidatorBase
    {
        /// <summary>
        /// This keeps its own copy of the language service, although this validator does not use it
        /// directly.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// Creates a new instance of the <see cref="CheckFileValidator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public CheckFileValidator(ILanguageService languageService)
            : base(languageService)
        {
            this.languageService = languageService;
        }

        /// <summary>
        /// A method to be overridden that will provide custom validation logic. Intended to be called after required and can provide extra validation.
        /// </summary>
        /// <param name="statement">The statement definition with the validator.</param>
        /// <param name="sequence">The sequence containing the statement.</param>
        /// <param name="state">The state instance of the statement being validated.</param>
        /// <param name="statementInstance">The statement instance being validated.</param>
        /// <returns>
        /// Returns the array of validation errors that occurred as a result of validation.
        /// </returns>
        protected override ValidationError[] OnValidate(StatementDefinitionBase statement, GplSequence sequence, ISequenceState state, StatementInstance statementInstance)
        {
            var errors = new List<ValidationError>();
            // The base errors come first, followed by the file-name check.
            errors.AddRange(base.OnValidate(statement, sequence, state, statementInstance));

            // The file name is inserted into a quoted string literal in the generated call, so an
            // empty value must be caught here instead of producing an empty path.
            var validationErrors = ValidateNonNullString(statement, sequence, state, statementInstance, CheckFileStatement.Argument_FileName);
            errors.AddRange(validationErrors);

            return errors.ToArray();
        }
    }
}
