/*
 * Registers the embedded signal resource under a fixed Guid. SignalStatement, WaitSignalStatement
 * and CheckGripperStatement list that Guid from GetResources. Unlike the message-server resources,
 * it uses ResourceMode.ModuleInclude and sets no FileName.
 */
namespace Ralvenia.Common.Code.Statements.Standard.IO.Resources
{
    using System;
    using Common.Code.Statements.Resources;
    using Common.Core.Language;
    using Common.Core.Logging;

    public class SignalResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Static so that statements can name this resource without holding an instance of it.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("0c37ceaa-3ae6-11ee-be56-0242ac120002");

        public SignalResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_SignalResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_IO");
        }
    }
}
