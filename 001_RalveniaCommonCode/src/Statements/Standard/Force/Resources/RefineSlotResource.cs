/*
 * Registers the refine-slot resource in ModuleInclude mode rather than ProjectInclude. Of the
 * three force statements, only RefineSlotStatement lists it, as its last identifier. Unlike the
 * shared force resources, its constructor sets no FileName.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class RefineSlotResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("3ebb76d0-c630-4fd6-be8d-c31006813a0c");

        public RefineSlotResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_RefineSlotResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
