/*
 * Registers the general gripper code as an embedded module-include resource, which
 * GripperStatement requires for every open/close instance.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Resources
{
    using System;

    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Code.Statements.Standard.IO.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class GripperResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("be930ed6-0ddf-42b9-9f16-025ab4bbf226");

        public GripperResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_GripperResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
            // The version number is 3 here, while the variables and servo gripper resources use 2.
            this.VersionNumber = 3;
        }
    }
}
