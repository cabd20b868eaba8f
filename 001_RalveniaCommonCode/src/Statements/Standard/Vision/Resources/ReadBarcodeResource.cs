/*
 * Registers the read-barcode statement resource in module-include mode under a fixed GUID and name
 * key, in the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class ReadBarcodeResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Parsed once at type initialization and handed to the base constructor as the identifier.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse(@"6738cb6c-3a76-49e5-9ec0-15bd607a648e");

        public ReadBarcodeResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_ReadBarcodeResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
        }
    }
}
