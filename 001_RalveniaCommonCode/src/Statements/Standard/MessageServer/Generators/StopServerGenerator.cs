/*
 * Emits a fixed MessageServer_Stop call; it reads no arguments from the statement instance.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Core.Language;

    public class StopServerGenerator : StatementGeneratorBase
    {
        public StopServerGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            segment.Lines.Add("MessageServer_Stop()");
        }
    }
}
