/*
 * Registers an installed-file resource for Gpl\Pv_cmd_server\Lib_StereoFunctions.gpl in
 * project-include mode, with a fixed GUID, a translated name key and the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;
    
    public class VisionUtilityFunctionsSourceResource : InstalledFileResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("f5202966-3c47-11ee-be56-0242ac120002");

        public VisionUtilityFunctionsSourceResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, "Code_VisionUtilityFunctionsSourceResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude, @"Gpl\Pv_cmd_server\Lib_StereoFunctions.gpl")
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
            // Written after the base constructor has run, so any version the base assigned is
            // replaced by 6.
            this.VersionNumber = 6;
        }
    }
}
