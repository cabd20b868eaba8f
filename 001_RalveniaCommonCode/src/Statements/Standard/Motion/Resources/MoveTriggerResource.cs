/*
 * Declares the embedded statement resource used with move triggers, registered with
 * ResourceMode.ModuleInclude. It is filed under the translated Motion category.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class MoveTriggerResource : EmbeddedStatementResource
    {
        public MoveTriggerResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_MoveTriggerResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Motion");
        }

        /// <summary>
        /// Static, so the base-constructor call can pass it as the resource identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("e8494cf5-59e7-4642-b00a-d19448ad53b7");
    }
}
