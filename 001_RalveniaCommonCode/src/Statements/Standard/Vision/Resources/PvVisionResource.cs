/*
 * Registers an embedded vision statement resource in module-include mode under a fixed GUID and
 * name key, in the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class PvVisionResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Static identifier parsed once and passed to the base constructor for every instance.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"909c5020-3baa-11ee-be56-0242ac120002");

        public PvVisionResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_VisionResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
