/*
 * Generates code that reads one numeric argument of the current message-server command, chosen by
 * Index, into a Double variable tied to the Value output. The Type input selects which
 * MessageServer_GetCommandArgument function is called.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;
    using System;

    public class GetNumericCommandArgumentGenerator : StatementGeneratorBase
    {
        public GetNumericCommandArgumentGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            const string resultTokenName = "@VALUE@";

            StatementInstance instance = segment.StatementInstance;
            OutputArgumentInstance outputInstance = instance.FindOutputArgument("Value");
            // Registers the token with base name "argumentValue", bound to the output identifier
            // as ^{identifier}^. The lines below refer only to the token.
            segment.AddVariable(resultTokenName, "argumentValue", $"^{{{outputInstance.Identifier}}}^");

            string argumentValueType = GetArgumentValueType(instance, "Index");

            // The variable is always declared Double, whatever Type is chosen, so Integer and
            // Single results are assigned into a Double.
            segment.Lines.Add($"Dim {resultTokenName} As Double");

            NumericArgumentType argumentType = instance.GetInputArgument<NumericArgumentType>("Type");
            // A Type value not matched by any case leaves only the Dim line, with no assignment.
            switch (argumentType)
            {
                case NumericArgumentType.Integer:
                    segment.Lines.Add($"{resultTokenName} = MessageServer_GetCommandArgumentInteger({argumentValueType})");
                    break;
                case NumericArgumentType.Single:
                    segment.Lines.Add($"{resultTokenName} = MessageServer_GetCommandArgumentSingle({argumentValueType})");
                    break;
                case NumericArgumentType.Double:
                    segment.Lines.Add($"{resultTokenName} = MessageServer_GetCommandArgumentDouble({argumentValueType})");
                    break;
            }
        }
    }
}
