/*
 * Declares the embedded statement resource paired with component extraction, registered with
 * ResourceMode.ModuleInclude. It is filed under the translated Data category, not Motion.
 */
using System;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class ExtractComponentResource : EmbeddedStatementResource
    {
        public ExtractComponentResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_ExtractComponentResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Data");
        }

        /// <summary>
        /// Static, so the base-constructor call can hand it over as the resource identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("8e95e37d-f869-44c6-a063-df61c48ed598");
    }
}
