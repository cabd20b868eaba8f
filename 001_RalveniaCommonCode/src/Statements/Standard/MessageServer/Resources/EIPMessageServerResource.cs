/*
 * Registers the embedded EIP message-server resource under a fixed Guid, included with
 * ResourceMode.ProjectInclude and grouped in the message-server category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources
{
    using System;
    using Common.Code.Statements.Resources;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class EIPMessageServerResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("1db27eef-2e4b-48ac-a978-316b2056d3f2");

        public EIPMessageServerResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_EIPMessageServerResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Names the file this resource contributes, alongside the other message-server files.
            FileName = "EIP_message_server.gpl";
            Category = Translate("Code_StatementCategory_MessageServer");
        }
    }
}
