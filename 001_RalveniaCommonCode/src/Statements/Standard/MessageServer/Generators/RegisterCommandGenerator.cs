/*
 * Emits a single MessageServer_RegisterCommand call built from the Name, ArgumentCount and
 * CommandID argument texts.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;

    public class RegisterCommandGenerator : StatementGeneratorBase
    {
        public RegisterCommandGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            string nameValueType = GetArgumentValueType(instance, "Name");
            string argCountValueType = GetArgumentValueType(instance, "ArgumentCount");
            string commandIDValueType = GetArgumentValueType(instance, "CommandID");

            // Only the Name text is placed between double quotes; the count and ID texts are
            // inserted exactly as GetArgumentValueType returns them.
            segment.Lines.Add($"MessageServer_RegisterCommand(\"{nameValueType}\", {argCountValueType}, {commandIDValueType})");
        }
    }
}
