/*
 * Defines the statement that stops the message server. It takes no inputs, has no outputs and
 * depends only on the shared message-server resource.
 */
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class StopMessageServerStatement : MessageServerStatementBase
    {
        public const string Statement_Identifier = "GPL_MessageServerStopServer";

        /// <summary>
        /// No arguments are registered, so there is nothing to configure or display.
        /// </summary>
        public StopMessageServerStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_StopMessageServerStatement_DisplayName", "Code_StopMessageServerStatement_Description")
        {

        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { MessageServerCommonResource.ResourceIdentifier };
        }
    }
}
