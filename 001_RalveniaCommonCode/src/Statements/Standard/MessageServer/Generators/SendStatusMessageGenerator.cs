/*
 * Emits a single MessageServer_SendStatusMessage call whose argument is the Message text wrapped
 * in double quotes.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.DataTypes.Gpl;
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Util;

    public class SendStatusMessageGenerator : StatementGeneratorBase
    {
        public SendStatusMessageGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            string messageValueType = GetArgumentValueType(instance, "Message");

            // The text from GetArgumentValueType is inserted between quotes as it stands.
            segment.Lines.Add($"MessageServer_SendStatusMessage(\"{messageValueType}\")");
        }
    }
}
