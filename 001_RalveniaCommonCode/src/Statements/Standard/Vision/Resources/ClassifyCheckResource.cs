/*
 * Registers the classify-check statement resource in module-include mode with its own fixed GUID
 * and name key, grouped in the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class ClassifyCheckResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Static, so the identifier is shared by every instance and readable by lookup code before
        /// any instance is built.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"1c3e1698-2cb7-4779-946f-883e759f0f50");

        public ClassifyCheckResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_ClassifyCheckResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
