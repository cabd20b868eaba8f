/*
 * Registers the object-finder-refine statement resource in module-include mode under its own GUID
 * and name key, in the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class ObjectFinderRefineResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Static identifier shared by all instances and passed to the base constructor when each
        /// one is built.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"ebaf0b10-ec70-4aa3-a5af-5e850f73fca9");

        public ObjectFinderRefineResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_ObjectFinderRefineResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
