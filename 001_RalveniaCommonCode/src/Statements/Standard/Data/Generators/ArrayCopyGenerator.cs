/*
 * Turns one array-copy statement into a single line of generated code that moves one element
 * between an array and a matching single variable. Generate first reads the array type to choose
 * the array link, the variable link and, for locations and pallets, a copy routine name. It then
 * reads the copy direction and builds either a plain assignment or a CALL to that routine, with
 * operand order set by the direction.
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
    /// The ArrayCopyGenerator class is used to generate the logic for the <see cref="ArrayCopyStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase">the statement generator base class</seealso>
    public class ArrayCopyGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="ArrayCopyGenerator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public ArrayCopyGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        /// <summary>
        /// Generates the logic of the <see cref="ArrayCopyStatement"/> class.
        /// </summary>
        /// <param name="segment">The source segment being generated.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            // The array type drives both switches below, so the argument picked here must agree
            // with the line form chosen later.
            var arrayType = statement.GetInputArgument<ArrayType>(ArrayCopyStatement.Argument_ArrayType);

            // The index text is inserted verbatim between the parentheses of the array reference
            // in every line form.
            string arrayIndex = GetArgumentValueType(statement, "Index");
            LinkableType firstInputArgument = null;
            LinkableType secondInputArgument = null;
            // Only location and pallet copies set a routine name; string and numeric copies use
            // plain assignment and leave this empty.
            string copyRoutine = string.Empty;

            // The links are not null-checked here; ArrayCopyValidator reports an error when either
            // argument for the chosen type is missing.
            switch (arrayType)
            {
                case ArrayType.Location:
                    firstInputArgument = statement.GetInputArgument<GplLocationArrayLink>(ArrayCopyStatement.Argument_LocationArray);
                    secondInputArgument = statement.GetInputArgument<GplLocationLink>(ArrayCopyStatement.Argument_LocationVariable);
                    copyRoutine = "Data_CopyLocation";
                    break;
                case ArrayType.Pallet:
                    firstInputArgument = statement.GetInputArgument<GplPalletArrayLink>(ArrayCopyStatement.Argument_PalletArray);
                    secondInputArgument = statement.GetInputArgument<GplPalletLink>(ArrayCopyStatement.Argument_PalletVariable);
                    copyRoutine = "Data_CopyFrame";
                    break;
                case ArrayType.String:
                    firstInputArgument = statement.GetInputArgument<GplStringVariableArrayLink>(ArrayCopyStatement.Argument_StringArray);
                    secondInputArgument = statement.GetInputArgument<GplStringVariableLink>(ArrayCopyStatement.Argument_StringVariable);
                    break;
                case ArrayType.Numeric:
                    firstInputArgument = statement.GetInputArgument<GplNumericVariableArrayLink>(ArrayCopyStatement.Argument_NumericArray);
                    secondInputArgument = statement.GetInputArgument<GplNumericVariableLink>(ArrayCopyStatement.Argument_NumericVariable);
                    break;
            }

            string copyLine = string.Empty;

            var direction = statement.GetInputArgument<ArrayCopyMode>(ArrayCopyStatement.Argument_Mode);

            // For example, a numeric array "nums", variable "n" and index "i" give "n = nums(i)"
            // when copying array to variable, and "nums(i) = n" otherwise.
            switch (arrayType)
            {
                case ArrayType.Numeric:
                case ArrayType.String:
                    if (direction == ArrayCopyMode.ArrayToVariable)
                    {
                        copyLine = secondInputArgument.Name + " = " + firstInputArgument.Name + "(" + arrayIndex + ")";
                    }
                    else
                    {
                        copyLine = firstInputArgument.Name + "(" + arrayIndex + ") = " + secondInputArgument.Name;
                    }
                    break;

                case ArrayType.Location:
                case ArrayType.Pallet:
                    // Routine arguments swap with direction. Array to variable on locations
                    // "locs", "loc" with index "i" gives "CALL Data_CopyLocation(locs(i), loc)".
                    // The other direction puts "loc" first.
                    if (direction == ArrayCopyMode.ArrayToVariable)
                    {
                        copyLine = "CALL " + copyRoutine + "(" + firstInputArgument.Name + "(" + arrayIndex + "), " + secondInputArgument.Name + ")";
                    }
                    else
                    {
                        copyLine = "CALL " + copyRoutine + "(" + secondInputArgument.Name + ", " + firstInputArgument.Name + "(" + arrayIndex + "))";
                    }
                    break;
            }

            // Exactly one line is added per statement; if the array type matches no case, this is
            // an empty string.
            segment.Lines.Add(copyLine);
        }
    }
}
