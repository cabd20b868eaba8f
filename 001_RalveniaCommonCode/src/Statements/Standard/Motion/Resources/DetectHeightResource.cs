/*
 * Declares an embedded statement resource for height detection, registered with
 * ResourceMode.ModuleInclude. Its category is the text Translate returns for the Motion key.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class DetectHeightResource : EmbeddedStatementResource
    {
        public DetectHeightResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_DetectHeightResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            Category = Translate("Code_StatementCategory_Motion");
        }

        /// <summary>
        /// Static, so it can be passed to the base constructor as this resource's identity.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("07f8546d-33b6-4076-b821-aafe2d8ac87f");
    }
}
