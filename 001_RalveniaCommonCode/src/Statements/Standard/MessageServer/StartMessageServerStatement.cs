/*
 * Defines the statement that starts a message server of a chosen type. The server type decides
 * three things: whether the command and status port inputs are shown, whether the editor text
 * carries a port, and which transport resource is required. Only the TCP type uses ports.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Categories;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class StartMessageServerStatement : MessageServerStatementBase
    {
        public const string Statement_Identifier = "GPL_MessageServerStartServer";
        public const string Argument_ServerType = "ServerType";
        public const string Argument_CommandPort = "CommandPort";
        public const string Argument_StatusPort = "StatusPort";

        /// <summary>
        /// Lists the transport-specific resources, one for TCP and one for EIP. Nothing in this
        /// class reads it.
        /// </summary>
        public static Guid[] InitializationResources = new Guid[] {
            TCPMessageServerResource.ResourceIdentifier,
            EIPMessageServerResource.ResourceIdentifier
        };

        public StartMessageServerStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_StartMessageServerStatement_DisplayName", "Code_StartMessageServerStatement_Description")
        {
            AddInputArgument<MessageServerType>(Argument_ServerType, "Code_StartMessageServerStatement_Argument_ServerType", StatementInputArgumentCategories.Configuration, true);
            AddInputArgument<int>(Argument_CommandPort, "Code_StartMessageServerStatement_Argument_CommandPort", StatementInputArgumentCategories.Configuration, true);
            AddInputArgument<int>(Argument_StatusPort, "Code_StartMessageServerStatement_Argument_StatusPort", StatementInputArgumentCategories.Configuration, true);
        }

        /// <summary>
        /// Server type is always visible. The two port inputs are shown only for TCP, and every
        /// input other than server type is hidden for any other type.
        /// </summary>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            if (argumentIdentifier == Argument_ServerType)
            {
                return true;
            }

            var serverType = instance.GetInputArgument<MessageServerType>(Argument_ServerType);

            var visible = false;
            switch (serverType)
            {
                case MessageServerType.TCP:
                    visible = argumentIdentifier == Argument_CommandPort || argumentIdentifier == Argument_StatusPort;
                    break;
            }

            return visible;
        }

        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var serverType = instance.GetInputArgument<MessageServerType>(Argument_ServerType);
            var serverTypeName = Translate(serverType);

            // Only the command port appears in the text. For example, TCP with command port 5000
            // gives "<translated TCP> [5000]", and the status port is not shown.
            if (serverType == MessageServerType.TCP)
            {
                var port = FormatArgumentText(statementRegistry, state, instance, Argument_CommandPort);
                serverTypeName += $" [{port}]";
            }

            return serverTypeName;
        }

        /// <summary>
        /// Every start needs the common resource and the standard-commands resource, plus exactly
        /// one transport resource.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance)
        {
            var serverType = instance.GetInputArgument<MessageServerType>(Argument_ServerType);

            var resources = new List<Guid>
            {
                MessageServerCommonResource.ResourceIdentifier,
                MessageServerStandardCommandsResource.ResourceIdentifier
            };

            if (serverType == MessageServerType.TCP)
            {
                resources.Add(TCPMessageServerResource.ResourceIdentifier);
            }
            else
            {
                resources.Add(EIPMessageServerResource.ResourceIdentifier);
            }

            return resources.ToArray();
        }
    }
}
