/*
 * Declares an embedded statement resource that passes the language and log services, a name key,
 * this type's identifier and module-include mode to its base constructor.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General.Resources
{
    public class ReportErrorDigitalIOResource : EmbeddedStatementResource
    {
        public ReportErrorDigitalIOResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, "Code_ReportErrorDigitalIOResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude) { }

        /// <summary>
        /// Static initializers run before the first instance is built, so the constructor receives
        /// this parsed value.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("ed2307d1-ed45-43aa-9057-4d40fa18398f");
    }
}
