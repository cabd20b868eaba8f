/*
 * Describes an embedded resource in the General category, identified by a fixed GUID and included
 * at module level through ResourceMode.ModuleInclude.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General.Resources
{
    public class GenerateErrorDefaultResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Identifier passed to the base constructor; statements refer to a resource through this
        /// value in GetResources.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("71fffeff-2cb1-408f-8613-4ce13bf9c379");

        public GenerateErrorDefaultResource(ILanguageService languageService, ILogService logService)
                                                    : base(languageService, logService, "Code_GenerateErrorDefaultResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_General");
        }
    }
}
