/*
 * Registers the force-control GPL class file as a project-included resource, under the fixed
 * identifier that all three force statements list in GetResources.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class ForceControlResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("db4fb543-ff53-4f9f-b97f-2698ebcab21c");

        public ForceControlResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_ForceControlResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Name of the embedded file supplied; the category is translated once, at
            // construction.
            FileName = "Class_force_control.gpl";
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
