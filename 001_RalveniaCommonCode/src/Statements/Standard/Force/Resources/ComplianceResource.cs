/*
 * Registers the compliance GPL class file as a project-included resource, under the fixed
 * identifier that all three force statements list in GetResources.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class ComplianceResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("74f74996-7672-4642-bb5d-1e6f6ea38014");

        public ComplianceResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_ComplianceResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Name of the embedded file this resource supplies; the three statement-specific
            // resources set no FileName.
            FileName = "Class_compliance.gpl";
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
