/*
 * Registers the servo gripper code as an embedded module-include resource. DefineGripperStatement
 * returns it for servo grippers, and GripperStatement accepts it as an initialization resource.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Resources
{
    using System;

    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class ServoGripperResource : EmbeddedStatementResource
    {
        /// <summary>
        /// This identifier is also part of DefineGripperStatement.InitializationResources.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("910fb20e-8a99-4eca-bef5-e2f9efeb878a");

        public ServoGripperResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_ServoGripperResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
            this.VersionNumber = 2;
        }
    }
}
