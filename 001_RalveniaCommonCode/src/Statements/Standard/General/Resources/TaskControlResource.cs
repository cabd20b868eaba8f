/*
 * Describes the module-level embedded resource that both ReadTaskStateStatement and
 * TaskControlStatement list in GetResources.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General.Resources
{
    public class TaskControlResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Both of those statements read this identifier directly, so changing it changes what both
        /// report as their required resource.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("bca13d30-3b95-11ee-be56-0242ac120002");

        public TaskControlResource(ILanguageService languageService, ILogService logService)
                                                    : base(languageService, logService, "Code_TaskControlResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_General");
        }
    }
}
