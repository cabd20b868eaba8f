/*
 * Registers the embedded message-server common resource under a fixed Guid, included with
 * ResourceMode.ProjectInclude and grouped in the message-server category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources
{
    using System;
    using Common.Code.Statements.Resources;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class MessageServerCommonResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("238a173e-292f-474c-8986-dc77ee2f317d");

        public MessageServerCommonResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_MessageServerCommonResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Names the file this resource contributes; the other message-server resources each
            // name their own file.
            FileName = "Message_server_common.gpl";
            Category = Translate("Code_StatementCategory_MessageServer");
        }
    }
}
