/*
 * Registers an installed-file resource for Gpl\Pv_cmd_server\Lib_camcal.gpl in project-include
 * mode, with a fixed GUID and the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;
    
    public class PvSourceResource : InstalledFileResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("784f3c00-3bad-11ee-be56-0242ac120002");

        public PvSourceResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, "Code_PVSourceResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude, @"Gpl\Pv_cmd_server\Lib_camcal.gpl")
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
            // Set after the base constructor has run, so it replaces any version the base
            // assigned.
            this.VersionNumber = 6;
        }
    }
}
