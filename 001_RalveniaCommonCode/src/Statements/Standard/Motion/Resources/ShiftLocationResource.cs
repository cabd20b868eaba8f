/*
 * Declares the embedded statement resource for shifting a location, registered with
 * ResourceMode.ModuleInclude. It is filed under the translated Data category, not Motion.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class ShiftLocationResource : EmbeddedStatementResource
    {
        public ShiftLocationResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_ShiftLocationResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Data");
        }

        /// <summary>
        /// Static, so it can be passed to the base constructor as this resource's identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("d5e196f7-591b-4680-8018-b48f257ac10e");
    }
}
