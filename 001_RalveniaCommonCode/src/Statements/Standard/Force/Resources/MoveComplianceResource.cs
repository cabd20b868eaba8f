/*
 * Registers the compliance-move resource in ModuleInclude mode rather than ProjectInclude. Of the
 * three force statements, only MoveComplianceStatement lists it, as its last identifier. Unlike
 * the shared force resources, its constructor sets no FileName.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class MoveComplianceResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("ea0755d4-f7d0-48c1-9c37-b55af1406d38");

        public MoveComplianceResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_MoveComplianceResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
