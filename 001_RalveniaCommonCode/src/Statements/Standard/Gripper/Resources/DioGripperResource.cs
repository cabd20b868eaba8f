/*
 * Registers the digital I/O gripper code as an embedded module-include resource under a fixed
 * identifier. DefineGripperStatement returns it for DigitalIO grippers and lists it among its
 * initialization resources.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Gripper.Resources
{
    using System;

    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Code.Statements.Standard.IO.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;

    public class DioGripperResource : EmbeddedStatementResource
    {
        /// <summary>
        /// Both DefineGripperStatement.GetResources and InitializationResources read this field.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("c57cf39b-8647-4ab5-b01e-5609d5b634a5");

        public DioGripperResource(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService, "Code_DioGripperResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate("Code_StatementCategory_Gripper");
        }
    }
}
