/*
 * Registers the embedded message-server standard-commands resource under a fixed Guid, included
 * with ResourceMode.ProjectInclude and grouped in the message-server category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources
{
    using System;
    using Common.Code.Statements.Resources;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class MessageServerStandardCommandsResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("cf1c6988-1572-49e5-803f-f224d5f82dff");

        public MessageServerStandardCommandsResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_MessageServerStandardCommandsResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Names the file this resource contributes, alongside the common, TCP and EIP
            // message-server files.
            FileName = "Message_server_standard.gpl";
            Category = Translate("Code_StatementCategory_MessageServer");
        }
    }
}
