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
    /// The ArrayCopyValidator class is used to validate the <see cref="ArrayCopyStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementValidatorBase">the StatementValidatorBase class</seealso>
    public class ArrayCopyValidator : StatementValidatorBase
    {
        /// <summary>
        /// This keeps the language service for the InputArgumentNotDefinedValidationError objects
        /// built below.
        /// </summary>
        private readonly ILanguageService languageService;

        /// <summary>
        /// Creates a new instance of the <see cref="ArrayCopyValidator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public ArrayCopyValidator(ILanguageService languageService)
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
            var arrayType = statementInstance.GetInputArgument<ArrayType>(ArrayCopyStatement.Argument_ArrayType);
            // The names start out empty so that an ArrayType value with no matching case adds no
            // errors. The string.IsNullOrEmpty tests below rely on this.
            var arrayArgumentName = string.Empty;
            LinkableType arrayArgument = null;
            var variableArgumentName = string.Empty;
            LinkableType variableArgument = null;

            // Each case must read the same argument identifiers as ArrayCopyGenerator. Otherwise
            // validation could pass while the generator dereferences a null link.
            switch (arrayType)
            {
                case ArrayType.Location:
                    arrayArgument = statementInstance.GetInputArgument<GplLocationArrayLink>(ArrayCopyStatement.Argument_LocationArray);
                    arrayArgumentName = ArrayCopyStatement.Argument_LocationArray;
                    variableArgument = statementInstance.GetInputArgument<GplLocationLink>(ArrayCopyStatement.Argument_LocationVariable);
                    variableArgumentName = ArrayCopyStatement.Argument_LocationVariable;
                    break;
                case ArrayType.Pallet:
                    arrayArgument = statementInstance.GetInputArgument<GplPalletArrayLink>(ArrayCopyStatement.Argument_PalletArray);
                    arrayArgumentName = ArrayCopyStatement.Argument_PalletArray;
                    variableArgument = statementInstance.GetInputArgument<GplPalletLink>(ArrayCopyStatement.Argument_PalletVariable);
                    variableArgumentName = ArrayCopyStatement.Argument_PalletVariable;
                    break;
                case ArrayType.String:
                    arrayArgument = statementInstance.GetInputArgument<GplStringVariableArrayLink>(ArrayCopyStatement.Argument_StringArray);
                    arrayArgumentName = ArrayCopyStatement.Argument_StringArray;
                    variableArgument = statementInstance.GetInputArgument<GplStringVariableLink>(ArrayCopyStatement.Argument_StringVariable);
                    variableArgumentName = ArrayCopyStatement.Argument_StringVariable;
                    break;
                case ArrayType.Numeric:
                    arrayArgument = statementInstance.GetInputArgument<GplNumericVariableArrayLink>(ArrayCopyStatement.Argument_NumericArray);
                    arrayArgumentName = ArrayCopyStatement.Argument_NumericArray;
                    variableArgument = statementInstance.GetInputArgument<GplNumericVariableLink>(ArrayCopyStatement.Argument_NumericVariable);
                    variableArgumentName = ArrayCopyStatement.Argument_NumericVariable;
                    break;
            }

            // Make sure both arguments have been provided
            if (arrayArgument == null && !string.IsNullOrEmpty(arrayArgumentName))
            {
                // FindInputArgument looks up the definition by name, so the error points at the
                // argument that belongs to the selected array type.
                var inputArgument = statement.FindInputArgument(arrayArgumentName);
                errors.Add(new Definition.Inputs.InputArgumentNotDefinedValidationError(languageService, sequence, state, statementInstance, inputArgument));
            }

            if (variableArgument == null && !string.IsNullOrEmpty(variableArgumentName))
            {
                var inputArgument = statement.FindInputArgument(variableArgumentName);
                errors.Add(new Definition.Inputs.InputArgumentNotDefinedValidationError(languageService, sequence, state, statementInstance, inputArgument));
            }

            return errors.ToArray();
        }
    }
}
