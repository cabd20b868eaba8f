/*
 * Declares the embedded statement resource for pallet status, registered with
 * ResourceMode.ModuleInclude. It is filed under the translated Motion category and sets an
 * explicit version number.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class PalletStatusResource : EmbeddedStatementResource
    {
        public PalletStatusResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_PalletStatusResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Motion");
            // Assigned after the base constructor, so it replaces any VersionNumber the base set.
            VersionNumber = 2;
        }

        /// <summary>
        /// Static, so it can be passed to the base constructor as the identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("f11a7b38-6180-4507-9bda-2e8d37429141");
    }
}
