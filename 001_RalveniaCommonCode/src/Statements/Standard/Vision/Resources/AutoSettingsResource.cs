/*
 * Registers the auto-settings statement resource under a fixed GUID, a translated name key and
 * module-include mode, and files it in the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class AutoSettingsResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Parsed once at type initialization and passed to the base constructor, so other code can
        /// refer to this resource without an instance.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"3428966e-ac62-4fce-87ec-105b87cdecf1");

        public AutoSettingsResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_AutoSettingsResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
