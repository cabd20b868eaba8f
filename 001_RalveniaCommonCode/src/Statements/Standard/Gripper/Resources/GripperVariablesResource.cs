/*
 * Registers gripper variables as an embedded module-include resource. DefineGripperStatement adds
 * it for every gripper type, including types with no type-specific resource.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Resources
{
    using System;

    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class GripperVariablesResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("c7fcd185-e4e7-41f6-b0b3-68f719d1ee98");

        public GripperVariablesResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_GripperVariablesResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
            // This resource is not among the initialization resources that GripperStatement looks
            // for, so its presence alone does not pass that check.
            this.VersionNumber = 2;
        }
    }
}
