using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Data.Generators
{
    /// <summary>
    ///     <see cref="StatementGeneratorBase" /> for the <see cref="RecordLocationStatement" />.
    /// </summary>
    public class RecordLocationGenerator : StatementGeneratorBase
    {
        /// <summary>
        ///     Constructs a <see cref="RecordLocationGenerator" />.
        /// </summary>
        /// <param name="languageService">Exposes an <see cref="ILanguageService" /> instance.</param>
        public RecordLocationGenerator(ILanguageService languageService) : base(languageService)
        {
        }

        /// <inheritdoc />
        protected override void Generate(GplCodeSegment segment)
        {
            // The argument is read by the literal "Location" rather than
            // RecordLocationStatement.Argument_Location, so both must stay equal.
            var locationLink = segment.StatementInstance.GetInputArgument<DataTypes.Gpl.GplLocationLink>("Location");
            // Unlike the display text there is no null fallback, so generating a statement with no
            // location set fails here.
            var line =
                $"{locationLink.Name}.Here()";
            // Each record statement emits exactly one line, for example "Pick1.Here()" for a
            // location named Pick1.
            segment.Lines.Add(line);
        }
    }
}
