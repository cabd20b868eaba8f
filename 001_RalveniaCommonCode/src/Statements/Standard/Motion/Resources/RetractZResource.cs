/*
 * Declares the embedded statement resource for Z retraction, registered with
 * ResourceMode.ModuleInclude. Its category is the text Translate returns for the Motion key.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;
namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class RetractZResource : EmbeddedStatementResource
    {
        public RetractZResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_RetractZResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Motion");
        }

        /// <summary>
        /// Static, so the base-constructor call can pass it as the resource identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("70e589fc-3b7f-11ee-be56-0242ac120002");
    }
}
