/*
 * Generates the call that starts the message server. The ServerType input chooses between a TCP
 * server, which needs a command port and a status port, and an EIP server, which takes no
 * arguments.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Generators
{
    using Common.Code.Generation;
    using Common.Code.Statements.Definition;
    using Common.Code.Statements.Instances;
    using Common.Core.Language;

    public class StartServerGenerator : StatementGeneratorBase
    {
        public StartServerGenerator(ILanguageService languageService) : base(languageService)
        {

        }

        protected override void Generate(GplCodeSegment segment)
        {
            StatementInstance instance = segment.StatementInstance;

            MessageServerType serverType = instance.GetInputArgument<MessageServerType>("ServerType");

            switch (serverType)
            {
                case MessageServerType.TCP:
                    {
                        // The port arguments are read only in the TCP case; their stored values do
                        // not affect EIP output.
                        string commandPortValueType = GetArgumentValueType(instance, "CommandPort");
                        string statusPortValueType = GetArgumentValueType(instance, "StatusPort");

                        segment.Lines.Add($"TCPServer_Start({commandPortValueType}, {statusPortValueType})");
                        break;
                    }
                case MessageServerType.EIP:
                    {
                        // The EIP start call is emitted with no arguments.
                        segment.Lines.Add("EIPServer_Start()");
                        // A ServerType value matched by neither case adds no line.
                        break;
                    }
            }
        }
    }
}
