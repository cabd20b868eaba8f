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
    /// The ArraySizeValidator class is used to validate the <see cref="ArraySizeStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidatorBase">the StatementValidatorBase class</seealso>
    public class ArraySizeValidator : StatementValidatorBase
    {
        /// <summary>
        /// This keeps the language service for the InputArgumentNotDefinedValidationError built
        /// below.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// Creates a new instance of the <see cref="ArraySizeValidator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public ArraySizeValidator(ILanguageService languageService)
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
            errors.AddRange(base.OnValidate(statement, sequence, state, statementInstance));

            // Validate that the correct variable type has been provided
            var arrayType = statementInstance.GetInputArgument<ArrayType>(ArraySizeStatement.Argument_ArrayType);
            // The name starts out empty so that an unhandled ArrayType value adds no error. In
            // that case the generator would still get a null arrayArgument.
            var arrayArgumentName = string.Empty;
            LinkableType arrayArgument = null;

            // The argument identifiers here must match the ones ArraySizeGenerator reads for the
            // same ArrayType.
            switch (arrayType)
            {
                case ArrayType.Location:
                    arrayArgument = statementInstance.GetInputArgument<GplLocationArrayLink>(ArraySizeStatement.Argument_LocationArray);
                    arrayArgumentName = ArraySizeStatement.Argument_LocationArray;
                    break;
                case ArrayType.Pallet:
                    arrayArgument = statementInstance.GetInputArgument<GplPalletArrayLink>(ArraySizeStatement.Argument_PalletArray);
                    arrayArgumentName = ArraySizeStatement.Argument_PalletArray;
                    break;
                case ArrayType.String:
                    arrayArgument = statementInstance.GetInputArgument<GplStringVariableArrayLink>(ArraySizeStatement.Argument_StringArray);
                    arrayArgumentName = ArraySizeStatement.Argument_StringArray;
                    break;
                case ArrayType.Numeric:
                    arrayArgument = statementInstance.GetInputArgument<GplNumericVariableArrayLink>(ArraySizeStatement.Argument_NumericArray);
                    arrayArgumentName = ArraySizeStatement.Argument_NumericArray;
                    break;
            }

            // Make sure the array argument has been provided
            if (arrayArgument == null && !string.IsNullOrEmpty(arrayArgumentName))
            {
                var inputArgument = statement.FindInputArgument(arrayArgumentName);
                errors.Add(new Definition.Inputs.InputArgumentNotDefinedValidationError(languageService, sequence, state, statementInstance, inputArgument));
            }

            return errors.ToArray();
        }
    }
}
