/*
 * Generates code that waits for the next message-server command and stores the value returned by
 * MessageServer_WaitCommand in an Integer variable tied to the Value output.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using Common.Core.Util;

    public class WaitCommandGenerator : StatementGeneratorBase
    {
        public WaitCommandGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            const string errorResultToken = "@VALUE@";

            StatementInstance instance = segment.StatementInstance;

            OutputArgumentInstance outputInstance = instance.FindOutputArgument("Value");
            // Registers the token with base name "commandID", bound to the output identifier as
            // ^{identifier}^. The Dim and assignment lines refer only to the token.
            segment.AddVariable(errorResultToken, "commandID", $"^{{{outputInstance.Identifier}}}^");

            segment.Lines.Add($"Dim {errorResultToken} As Integer");
            segment.Lines.Add($"{errorResultToken} = MessageServer_WaitCommand()");
        }
    }
}
