/*
 * Registers the focus-fiducial statement resource in module-include mode with a fixed GUID and
 * name key, placed in the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class FocusFiducialResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Passed to the base constructor as this resource's identifier, and can also be read
        /// directly from the type.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"d02d7648-f2c9-449f-a4a8-dd80aa78db59");

        public FocusFiducialResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_FocusFiducialResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
