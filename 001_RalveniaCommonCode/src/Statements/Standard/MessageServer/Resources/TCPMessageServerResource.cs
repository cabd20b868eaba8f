/*
 * Registers the embedded TCP message-server resource under a fixed Guid, included with
 * ResourceMode.ProjectInclude and grouped in the message-server category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources
{
    using System;
    using Common.Code.Statements.Resources;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class TCPMessageServerResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("5226bb13-e72e-4bbc-9314-cd5da146d5ea");

        public TCPMessageServerResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_TCPMessageServerResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Names the file this resource contributes, alongside the other message-server files.
            FileName = "Tcp_message_server.gpl";
            Category = Translate("Code_StatementCategory_MessageServer");
        }
    }
}
