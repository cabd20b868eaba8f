/*
 * Registers the load-vision-project statement resource in module-include mode under a fixed GUID
 * and name key, with the Vision category.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    public class LoadVisionProjectResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Parsed from a literal once, when the type is first used, then handed to the base
        /// constructor as the identifier.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"85968488-726b-43a2-8df9-0d2bb706e114");

        public LoadVisionProjectResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_LoadVisionProjectResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
