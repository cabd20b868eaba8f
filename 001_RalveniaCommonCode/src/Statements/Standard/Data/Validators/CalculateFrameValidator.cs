#region Using Directives

using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;

using System.Collections.Generic;

using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Data.Validators
{
    /// <summary>
    /// The CalculateFrameValidator class is used to validate the <see cref="CalculateFrameStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidatorBase">the StatementValidatorBase class</seealso>
    public class CalculateFrameValidator : StatementValidatorBase
    {
        /// <summary>
        /// This keeps its own copy of the language service, although this validator does not use it
        /// directly.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// Creates a new instance of the <see cref="CalculateFrameValidator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public CalculateFrameValidator(ILanguageService languageService)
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
            // The base checks run first, and their errors come before the mode-specific one in the
            // returned array.
            errors.AddRange(base.OnValidate(statement, sequence, state, statementInstance));

            var calculationMode = statementInstance.GetInputArgument<CalculateFrameMode>(CalculateFrameStatement.Argument_Mode);
            
            // The check is tied to the mode rather than to visibility. Its condition must stay in
            // line with CalculateFrameStatement.IsInputArgumentVisible, so that a hidden YPosition
            // is never flagged.
            if(calculationMode == CalculateFrameMode.ThreePoint)
            {
                // ValidateReference is needed because YPosition is registered as optional, so the
                // required-argument pass skips it.
                var validationErrors = ValidateReference<GplLocationLink>(statement, sequence, state, statementInstance, CalculateFrameStatement.Argument_YPosition);
                errors.AddRange(validationErrors);
            }

            return errors.ToArray();
        }
    }
}
