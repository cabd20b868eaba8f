/*
 * Describes the module-level embedded resource that ReportErrorStatement lists in GetResources,
 * with a version number set on top of the base settings.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General.Resources
{
    public class ReportErrorDefaultResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("2ea8c1b6-867b-4336-a6a5-28bed868bd21");

        public ReportErrorDefaultResource(ILanguageService languageService, ILogService logService)
                                                    : base(languageService, logService, "Code_ReportErrorDefaultResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_General");
            // Of the resources in this folder, only this one sets VersionNumber.
            VersionNumber = 3;
        }
    }
}
