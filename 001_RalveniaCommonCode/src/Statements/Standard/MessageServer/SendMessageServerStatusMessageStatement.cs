/*
 * Defines the statement that sends a status message through the message server. It has one
 * required configuration input, the message text, which is also used as its editor text. It
 * depends only on the shared message-server resource.
 */
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Categories;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
    public class SendMessageServerStatusMessageStatement : MessageServerStatementBase
    {
        public const string Statement_Identifier = "GPL_MessageServerSendStatusMessage";
        public const string Argument_Message = @"Message";

        public SendMessageServerStatusMessageStatement(ILanguageService languageService) : base(languageService, Statement_Identifier, "Code_SendMessageServerStatusMessageStatement_DisplayName", "Code_SendMessageServerStatusMessageStatement_Description")
        {
            AddInputArgument<string>(Argument_Message, "Code_SendMessageServerStatusMessageStatement_Argument_Message", StatementInputArgumentCategories.Configuration, true);
        }

        /// <summary>
        /// The formatted message is shown as the whole argument text. A null result becomes an
        /// empty string, so the caller never receives null.
        /// </summary>
        public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
        {
            var message = FormatArgumentText(statementRegistry, state, instance, Argument_Message);
            return message ?? "";
        }

        public override Guid[] GetResources(StatementInstance instance)
        {
            return new Guid[] { MessageServerCommonResource.ResourceIdentifier };
        }
    }
}
