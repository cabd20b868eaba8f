#region Using Directives

using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Code.DataTypes.Gpl;

#endregion

namespace Ralvenia.Common.Code.Statements.Standard.Data.Generators
{
    /// <summary>
    /// The SaveLocationGenerator class is used to generate the logic for the <see cref="SaveLocationStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase">the statement generator base class</seealso>
    public class SaveLocationGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SaveLocationGenerator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public SaveLocationGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        /// <summary>
        /// Generates the logic of the <see cref="SaveLocationStatement"/> class.
        /// </summary>
        /// <param name="segment">The source segment being generated.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            var location = statement.GetInputArgument<GplLocationLink>(SaveLocationStatement.Argument_Location);
            var fileName = statement.GetInputArgument<string>(SaveLocationStatement.Argument_FileName);

            // The argument order is location first, then the quoted file name, which is the
            // reverse of the load direction.
            var saveLocationCall = "Data_SaveLocation(" + location.Name + ", \"" + fileName + "\")";
            segment.Lines.Add(saveLocationCall);
        }
    }
}
