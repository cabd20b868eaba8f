/*
 * Emits generated code that stores an array's element count and highest index into two new
 * variables tied to the statement's Length and LastIndex outputs. Generate registers each variable
 * on the segment under a placeholder token, picks the array link that matches the chosen array
 * type, then writes two declarations followed by two assignments that use those tokens.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using System;
using Ralvenia.Common.Code.DataTypes;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Data.Generators
{
    /// <summary>
    /// The ArraySizeGenerator class is used to generate the logic for the <see cref="ArraySizeStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase">the statement generator base class</seealso>
    public class ArraySizeGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ArraySizeGenerator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public ArraySizeGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        /// <summary>
        /// Generates the logic of the <see cref="ArraySizeStatement"/> class.
        /// </summary>
        /// <param name="segment">The source segment being generated.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            // The token appears in the emitted lines in place of the variable name. AddVariable
            // gets the token, a base name, and the output argument's identifier wrapped in "^{"
            // and "}^".
            var lengthVariableToken = "@LENGTH@";
            var arrayLengthArgument = statement.FindOutputArgument(ArraySizeStatement.Output_Length);
            segment.AddVariable(lengthVariableToken, "arrayLength", "^{" + arrayLengthArgument.Identifier + "}^");

            var lastIndexVariableToken = "@LASTINDEX@";
            var lastIndexArgument = statement.FindOutputArgument(ArraySizeStatement.Output_LastIndex);
            segment.AddVariable(lastIndexVariableToken, "arrayLastIndex", "^{" + lastIndexArgument.Identifier + "}^");

            // Only the link for the selected array type is read; ArraySizeValidator reports an
            // error when it is missing.
            var arrayType = statement.GetInputArgument<ArrayType>(ArraySizeStatement.Argument_ArrayType);
            LinkableType arrayArgument = null;

            switch (arrayType)
            {
                case ArrayType.Location:
                    arrayArgument = statement.GetInputArgument<GplLocationArrayLink>(ArraySizeStatement.Argument_LocationArray);
                    break;
                case ArrayType.Pallet:
                    arrayArgument = statement.GetInputArgument<GplPalletArrayLink>(ArraySizeStatement.Argument_PalletArray);
                    break;
                case ArrayType.String:
                    arrayArgument = statement.GetInputArgument<GplStringVariableArrayLink>(ArraySizeStatement.Argument_StringArray);
                    break;
                case ArrayType.Numeric:
                    arrayArgument = statement.GetInputArgument<GplNumericVariableArrayLink>(ArraySizeStatement.Argument_NumericArray);
                    break;
            }

            // Declarations are written before the assignments that use the same tokens.
            segment.Lines.Add("Dim " + lengthVariableToken + " as Integer");
            segment.Lines.Add("Dim " + lastIndexVariableToken + " as Integer");
            // For an array whose indexes run 0 to 4, Length yields 5 and GetUpperBound(0) yields
            // 4, so the two outputs differ by one in that case.
            segment.Lines.Add(lengthVariableToken + " = " + arrayArgument.Name + ".Length");
            segment.Lines.Add(lastIndexVariableToken + " = " + arrayArgument.Name + ".GetUpperBound(0)");
        }
    }
}
