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
    /// The LoadLocationGenerator class is used to generate the logic for the <see cref="LoadLocationStatement"/> class.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase">the statement generator base class</seealso>
    public class LoadLocationGenerator : StatementGeneratorBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LoadLocationGenerator"/> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        public LoadLocationGenerator(ILanguageService languageService)
            : base(languageService)
        {
        }

        /// <summary>
        /// Generates the logic of the <see cref="LoadLocationStatement"/> class.
        /// </summary>
        /// <param name="segment">The source segment being generated.</param>
        protected override void Generate(GplCodeSegment segment)
        {
            var statement = segment.StatementInstance;

            var location = statement.GetInputArgument<GplLocationLink>(LoadLocationStatement.Argument_Location);
            var fileName = statement.GetInputArgument<string>(LoadLocationStatement.Argument_FileName);

            // The location is assigned from the function's return value, which makes the call
            // shape "loc = Data_LoadLocation("name")".
            var loadLocationCall = location.Name + " = Data_LoadLocation(\"" + fileName + "\")";
            segment.Lines.Add(loadLocationCall);
        }
    }
}
