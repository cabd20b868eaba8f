/*
 * Registers the force graphics GPL file as a project-included resource, under the fixed identifier
 * that all three force statements list in GetResources.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class ForceGraphicsResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("9ff23f7c-ce7c-4d70-924e-39fafd2ec8db");

        public ForceGraphicsResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_ForceGraphicsResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Unlike the other shared force resources, this file name has no Class_ prefix.
            FileName = "Graphics.gpl";
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
