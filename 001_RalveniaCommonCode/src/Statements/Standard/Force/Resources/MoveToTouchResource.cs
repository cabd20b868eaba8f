/*
 * Registers the move-to-touch resource in ModuleInclude mode rather than ProjectInclude. Of the
 * three force statements, only MoveToTouchStatement lists it, as its last identifier. Unlike the
 * shared force resources, its constructor sets no FileName.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class MoveToTouchResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("cdc35ed3-d2b3-4c9f-a93c-22447a285244");

        public MoveToTouchResource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_MoveToTouchResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
