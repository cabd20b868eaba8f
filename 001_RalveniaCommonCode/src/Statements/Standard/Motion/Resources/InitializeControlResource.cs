/*
 * Declares the embedded statement resource for control initialization, registered with
 * ResourceMode.ModuleInclude. Its category is the translated Robot text, and it sets an explicit
 * version number.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class InitializeControlResource : EmbeddedStatementResource
    {
        public InitializeControlResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_InitializeControlStatement_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Robot");
            // Set after the base constructor runs, so it replaces whatever VersionNumber the base
            // assigned.
            VersionNumber = 3;
        }

        /// <summary>
        /// Static, so it can be passed to the base constructor as this resource's identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("2b584054-3aa4-11ee-be56-0242ac120002");
    }
}
