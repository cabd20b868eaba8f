/*
 * Registers the filter GPL class file as a project-included resource, under the fixed identifier
 * that all three force statements list in GetResources.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class FilterResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("81ec6dc6-abed-44fe-8dc5-fb5aa1d0ddf2");

        public FilterResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_FilterResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Name of the embedded file supplied; the category is translated once, at
            // construction.
            FileName = "Class_filter.gpl";
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
