using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;

namespace Ralvenia.Common.Code.Statements.Standard.Data.Generators
{
    /// <summary>
    /// The CheckFileGenerator class is used to generate the logic for the <see cref="CheckFileStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase">the statement generator base class</seealso>
    public class CheckFileGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="CheckFileGenerator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public CheckFileGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        /// <summary>
        /// Generates the logic of the <see cref="CheckFileStatement"/> class.
        /// </summary>
        /// <param name="segment">The source segment being generated.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            var fileStateVariableToken = "@FILE_STATE@";
            var fileStateArgument = statement.FindOutputArgument(CheckFileStatement.Output_FileState);
            // The token is linked to the FileState output, so later statements read the result
            // through that output.
            segment.AddVariable(fileStateVariableToken, "fileState", "^{" + fileStateArgument.Identifier + "}^");

            var fileName = statement.GetInputArgument<string>(CheckFileStatement.Argument_FileName);

            segment.Lines.Add("Dim " + fileStateVariableToken + " as Boolean");
            // The file name is placed between quotes exactly as configured. Any quote inside it
            // ends up in the generated string literal.
            segment.Lines.Add(fileStateVariableToken + " = Data_DoesFileExist(\"" + fileName + "\")");
        }
    }
}
